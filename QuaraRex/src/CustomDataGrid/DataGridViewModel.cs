/*
 * A grid view model that turns automatic column creation on and sets Items to two fixed TestClass
 * rows, each holding an integer ID and a name.
 */
using TallaRio;
using System.Collections;
using System.Collections.Generic;

namespace QuaraRex.CustomDataGrid
{
    public class NNDataGridViewModel : ViewModel
    {
        #region Constructor
        public NNDataGridViewModel()
        {
            AutoCreateColumn = true;
            Items = new TestClass[]
            {
                new TestClass{ID = 1, Name = "Tom"},
                new TestClass{ID = 2, Name = "Steve"}
            };
        }


        #endregion

        #region Properties
        public bool AutoCreateColumn { get; set; }

        public IEnumerable Items { get; set; }
        #endregion
    }

    class TestClass
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
