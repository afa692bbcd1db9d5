/*
 * Defines two small data holders: a multipart form field with a name, a value and a value-type
 * tag, and event arguments that carry a single read-only value.
 */
using System;
using System.Net.Cache;

namespace VideoEditor.ServerInteraction {
    /// <summary>
    /// Being a struct, each assignment copies the value, so changing a field on one copy leaves the
    /// others unchanged.
    /// </summary>
    public struct MultiPartFormPair
    {
        public string Name;
        public string Value;
        public MultiPartFormValueType Type;

        public MultiPartFormPair(string name, string value, MultiPartFormValueType type)
        {
            Name = name;
            Value = value;
            Type = type;
        }
    }

    public class EventArgs<T1> : EventArgs {
        /// <summary>
        /// Readonly and set only in the constructor, so Value cannot change after construction.
        /// </summary>
        private readonly T1 _mValue;

        public EventArgs(T1 value) {
            _mValue = value;
        }

        public T1 Value {
            get { return _mValue; }
        }
    }
}
