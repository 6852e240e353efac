// Stand-in of Java.Lang (Mono.Android's bound java.lang types) for the app's plain .NET build.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Does nothing here; in Mono.Android it releases the object's Java peer.
        /// </summary>
        public void Dispose() { }
        public static implicit operator Object(string value) => new JavaString(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static explicit operator int(Object value) => ((Integer)value).IntValue();
        public Class Class => new Class(GetType());
    }

    /// <summary>A class, reflected through .NET reflection on the stand-in's types.</summary>
    public class Class : Object
    {
        readonly Type type;
        internal Class(Type type) { this.type = type; }
        /// <summary>
        /// A missing field throws .NET's MissingFieldException here, where Java throws
        /// NoSuchFieldException.
        /// </summary>
        public Reflect.Field GetDeclaredField(string name) => new Reflect.Field(type.GetField(name,
            System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static |
            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) ?? throw new MissingFieldException(type.Name, name));
    }

    public class JavaString : Object
    {
        readonly string value;
        public JavaString(string value) { this.value = value; }
        public override string ToString() => value;
    }

    public class Integer : Object
    {
        readonly int value;
        public Integer(int value) { this.value = value; }
        public int IntValue() => value;
        public override string ToString() => value.ToString();
    }

    public interface IRunnable { void Run(); }

    public class Runnable : Object, IRunnable
    {
        readonly Action action;
        public Runnable(Action action) { this.action = action; }
        public void Run() => action();
    }
}

namespace Java.Lang.Reflect
{
    public class Field : Java.Lang.Object
    {
        readonly System.Reflection.FieldInfo field;
        internal Field(System.Reflection.FieldInfo field) { this.field = field; }
        public bool Accessible { get; set; }
        public Java.Lang.Object Get(Java.Lang.Object obj) =>
            Accessible || field.IsPublic ? (Java.Lang.Object)field.GetValue(obj) : throw new FieldAccessException(field.Name);
    }
}
