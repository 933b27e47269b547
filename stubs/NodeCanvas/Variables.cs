// Stand-in for NodeCanvas's Variable, Variable<T>, BBParameter and BBParameter<T>: named values kept
// on a blackboard, and task parameters that read and write them (no editor here).
using System;
using UnityEngine;

namespace NodeCanvas.Framework
{
    /// <summary>
    /// Named values and task parameters: Variable&lt;T&gt; stores a typed value and, when set
    /// through the untyped value, converts it with TryConvert or throws InvalidCastException. A
    /// BBParameter&lt;T&gt; with a blackboard and a name reads that variable when its type fits,
    /// else its own value, and writes both.
    /// </summary>
    public abstract class Variable
    {
        public string name;
        public abstract Type varType { get; }

        public object value
        {
            get { return GetObject(); }
            set { SetObject(value); }
        }

        protected abstract object GetObject();
        protected abstract void SetObject(object v);

        // Converts v to type t where C# allows it (same type, base type, or numeric conversion).
        internal static bool TryConvert(object v, Type t, out object result)
        {
            result = null;
            if (v == null)
            {
                if (t.IsValueType) result = Activator.CreateInstance(t);
                return true;
            }
            if (t.IsInstanceOfType(v)) { result = v; return true; }
            if (v is IConvertible && (t.IsPrimitive || t.IsEnum))
            {
                try
                {
                    result = t.IsEnum ? Enum.ToObject(t, v) : Convert.ChangeType(v, t);
                    return true;
                }
                catch (Exception) { }
            }
            return false;
        }
    }

    public class Variable<T> : Variable
    {
        private T _value;

        public new T value
        {
            get { return _value; }
            set { _value = value; }
        }

        public override Type varType { get { return typeof(T); } }

        protected override object GetObject() { return _value; }

        protected override void SetObject(object v)
        {
            object converted;
            if (!TryConvert(v, typeof(T), out converted))
                throw new InvalidCastException("Variable '" + name + "' of type " + typeof(T).Name + " can't hold a " + v.GetType().Name);
            _value = (T)converted;
        }
    }

    // A task parameter: a value of its own, or, when it names a variable, that blackboard variable.
    public abstract class BBParameter
    {
        public string name;
        public IBlackboard bb;

        protected bool boundToVariable { get { return bb != null && !string.IsNullOrEmpty(name); } }
    }

    public class BBParameter<T> : BBParameter
    {
        private T _value;

        public BBParameter() { }
        public BBParameter(T value) { _value = value; }

        public T value
        {
            get
            {
                if (boundToVariable)
                {
                    Variable v = bb.GetVariable(name, typeof(T));
                    if (v != null) return (T)v.value;
                }
                return _value;
            }
            set
            {
                _value = value;
                if (boundToVariable) bb.SetValue(name, value);
            }
        }

        public static implicit operator BBParameter<T>(T value)
        {
            return new BBParameter<T>(value);
        }

        public override string ToString()
        {
            return boundToVariable ? "$" + name : (_value == null ? "null" : _value.ToString());
        }
    }
}
