// Stand-in for Boo.Lang (Boo runtime): the generator base classes that compiled Boo/UnityScript coroutines derive from.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Boo.Lang
{
    public abstract class GenericGenerator<T> : IEnumerable<T>
    {
        public abstract IEnumerator<T> GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    // A state machine: MoveNext switches on _state; Yield/YieldDefault store the next state and the current value.
    public abstract class GenericGeneratorEnumerator<T> : IEnumerator<T>
    {
        protected T _current;
        protected int _state;

        public T Current { get { return _current; } }
        object IEnumerator.Current { get { return _current; } }
        public abstract bool MoveNext();
        public void Reset() { throw new NotSupportedException(); }
        public void Dispose() { }

        protected bool Yield(int state, T value)
        {
            _state = state;
            _current = value;
            return true;
        }

        protected bool YieldDefault(int state)
        {
            _state = state;
            _current = default(T);
            return true;
        }
    }
}
