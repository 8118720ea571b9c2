// Stand-in for Java.Lang.Object (Mono.Android): the base of bound Java objects, with Xamarin's int/string conversions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        // The boxed value of an int or string converted to a Java object (Java's Integer or String).
        object _boxed;

        public static implicit operator Object(int value) => new Object { _boxed = value };

        public static explicit operator int(Object value) => (int)value._boxed;

        public static implicit operator Object(string value) => value == null ? null : new Object { _boxed = value };

        public static explicit operator string(Object value) => value == null ? null : value._boxed as string ?? value.ToString();

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing)
        {
        }

        public override string ToString() => _boxed?.ToString() ?? base.ToString();

        public override bool Equals(object obj) => _boxed != null && obj is Object o ? Equals(_boxed, o._boxed) : base.Equals(obj);

        public override int GetHashCode() => _boxed?.GetHashCode() ?? base.GetHashCode();
    }

    /// <summary>Java's CharSequence: text that TextView shows (plain or styled).</summary>
    public interface ICharSequence : IEnumerable<char>
    {
        int Length();

        char CharAt(int index);
    }
}
