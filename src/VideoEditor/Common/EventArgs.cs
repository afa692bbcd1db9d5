/*
 * Carries one typed value with an event, fixed at construction and exposed read-only.
 */
using System;

namespace VideoEditor.Common
{
    public class EventArgs<T> : EventArgs
    {
        private readonly T _mValue;

        public EventArgs(T value)
        {
            _mValue = value;
        }

        public T Value
        {
            get { return _mValue; }
        }
    }
}
