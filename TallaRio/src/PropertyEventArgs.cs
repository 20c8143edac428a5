/*
 * Carries one object value as event data, set only by its constructor.
 */
using System;

namespace TallaRio
{
    public class PropertyEventArgs : EventArgs
    {
        public PropertyEventArgs(object value)
        {
            Value = value;
        }
        public object Value { get; private set; }
    }
}
