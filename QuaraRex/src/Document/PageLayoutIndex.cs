/*
 * Maps one PageLayoutIndex table row: a page name and its orientation.
 */
using System;

namespace QuaraRex.Document
{
    public class PageLayoutIndex
    {
        public Int32 ID { get; set; }
        public string PageName { get; set; }
        public PageLayoutType PageLayout { get; set; }
    }
}
