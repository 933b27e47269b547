// Stand-in for PlayMaker's FSM variables: a named value box, built from the plain value as PlayMaker allows.
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class NamedVariable
    {
        public string Name = "";
        // "None" chosen in place of a value; the host sets it.
        public bool IsNone { get; set; }
    }

    public class FsmBool : NamedVariable
    {
        public bool Value;
        public static implicit operator FsmBool(bool value) => new FsmBool { Value = value };
    }

    public class FsmInt : NamedVariable
    {
        public int Value;
        public static implicit operator FsmInt(int value) => new FsmInt { Value = value };
    }

    public class FsmFloat : NamedVariable
    {
        public float Value;
        public static implicit operator FsmFloat(float value) => new FsmFloat { Value = value };
    }

    public class FsmString : NamedVariable
    {
        public string Value = "";
        public static implicit operator FsmString(string value) => new FsmString { Value = value };
    }

    public class FsmGameObject : NamedVariable
    {
        public GameObject Value;
        public static implicit operator FsmGameObject(GameObject value) => new FsmGameObject { Value = value };
    }

    public class FsmVector2 : NamedVariable
    {
        public Vector2 Value;
        public static implicit operator FsmVector2(Vector2 value) => new FsmVector2 { Value = value };
    }

    // A target object: the action reads GameObject.Value (empty when the FSM's owner is meant).
    public class FsmOwnerDefault
    {
        public FsmGameObject GameObject = new FsmGameObject();
    }
}
