/*
 * Contract for a named store of Variable objects keyed by name, which adds or fetches variables
 * (optionally filtered by type), reads and sets values, lists names, and exposes a GameObject that
 * properties bind to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public interface IBlackboard
    {
        string name { get; set; }
        Dictionary<string, Variable> variables { get; set; }
        GameObject propertiesBindTarget { get; }

        Variable AddVariable(string varName, Type type);
        Variable GetVariable(string varName, Type ofType = null);
        Variable GetVariable<T>(string varName);
        T GetValue<T>(string varName);
        Variable SetValue(string varName, object value);
        string[] GetVariableNames();
        string[] GetVariableNames(Type ofType);
    }
}
