// Stand-in for NodeCanvas's Blackboard component and Graph: variables kept by name on a GameObject
// (the IBlackboard contract is the project's own, in src/NodeCanvas/Framework/IBlackboard.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public class Blackboard : MonoBehaviour, IBlackboard
    {
        private Dictionary<string, Variable> _variables = new Dictionary<string, Variable>();

        // IBlackboard.name is UnityEngine.Object.name.
        public Dictionary<string, Variable> variables
        {
            get { return _variables; }
            set { _variables = value ?? new Dictionary<string, Variable>(); }
        }

        public GameObject propertiesBindTarget { get { return gameObject; } }

        // Keeps an existing variable of a fitting type; otherwise (re)creates it holding the type's default.
        public Variable AddVariable(string varName, Type type)
        {
            Variable existing;
            if (_variables.TryGetValue(varName, out existing) && type.IsAssignableFrom(existing.varType))
                return existing;
            Variable v = (Variable)Activator.CreateInstance(typeof(Variable<>).MakeGenericType(type));
            v.name = varName;
            _variables[varName] = v;
            return v;
        }

        // The named variable, if its type fits ofType (any type when ofType is null).
        public Variable GetVariable(string varName, Type ofType = null)
        {
            Variable v;
            if (varName == null || !_variables.TryGetValue(varName, out v)) return null;
            return ofType == null || ofType.IsAssignableFrom(v.varType) ? v : null;
        }

        public Variable GetVariable<T>(string varName)
        {
            return GetVariable(varName, typeof(T));
        }

        // The named variable's value as T (converted where C# allows), or T's default when absent.
        public T GetValue<T>(string varName)
        {
            Variable v = GetVariable(varName);
            object converted;
            if (v == null || !Variable.TryConvert(v.value, typeof(T), out converted)) return default(T);
            return (T)converted;
        }

        // Sets the named variable, adding one of the value's type when there is none.
        public Variable SetValue(string varName, object value)
        {
            Variable v;
            if (!_variables.TryGetValue(varName, out v))
                v = AddVariable(varName, value != null ? value.GetType() : typeof(object));
            try
            {
                v.value = value;
            }
            catch (InvalidCastException e)
            {
                Debug.LogError("Blackboard: " + e.Message);
                return null;
            }
            return v;
        }

        public string[] GetVariableNames()
        {
            return _variables.Keys.ToArray();
        }

        public string[] GetVariableNames(Type ofType)
        {
            return _variables.Values.Where(v => ofType.IsAssignableFrom(v.varType)).Select(v => v.name).ToArray();
        }
    }

    // A graph here is the ordered list of action tasks a BehaviourTreeOwner runs in a loop.
    public class Graph
    {
        public string name;
        public List<ActionTask> tasks = new List<ActionTask>();
    }
}
