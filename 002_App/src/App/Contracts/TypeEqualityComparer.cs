/*
 * Compares Type objects for dictionaries and sets by passing equality to IsEquivalentTo and
 * hashing with the type's own GetHashCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace App.Contracts
{
    class TypeEqualityComparer : IEqualityComparer<Type>
    {
        public bool Equals(Type x, Type y)
        {
            return App.Reflection.Proxies.TypeExtensions.IsEquivalentTo(x, y);
        }

        public int GetHashCode(Type obj)
        {
            // A null obj throws NullReferenceException here.
            return obj.GetHashCode();
        }
    }
}
