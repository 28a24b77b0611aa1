/*
 * Reflection helpers for fields and methods the tests cannot reach directly. The Any flags cover
 * public and non-public, instance and static members. Get, Set and Call look a member up on the
 * owner's runtime type, and Call finds only a parameterless method. A missing name ends in an
 * exception on the null lookup result.
 */
using System;
using System.Reflection;

namespace Game.Tests
{
    /// <summary>The private members of the game and of MonoGame that the tests read, set or call.</summary>
    static class Private
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static object Get(object owner, string field) { return owner.GetType().GetField(field, Any).GetValue(owner); }
        public static void Set(object owner, string field, object value) { owner.GetType().GetField(field, Any).SetValue(owner, value); }
        public static object GetStatic(Type type, string field) { return type.GetField(field, Any).GetValue(null); }
        public static void SetStatic(Type type, string field, object value) { type.GetField(field, Any).SetValue(null, value); }
        public static void Call(object owner, string method) { owner.GetType().GetMethod(method, Any, Type.EmptyTypes).Invoke(owner, null); }
    }
}
