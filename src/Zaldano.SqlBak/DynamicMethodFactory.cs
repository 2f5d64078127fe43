/*
 * Compiles getter and setter delegates for a property with DynamicMethod, so the property can be
 * read or written on a target typed only as object without a reflection Invoke on each call. Each
 * factory returns null when the property has no public accessor of that kind. Otherwise the
 * emitted body casts the target to the declaring type, calls the accessor and converts the value
 * between object and the property type.
 */
#region using

using System;
using System.Reflection;
using System.Reflection.Emit;

#endregion

namespace Zaldano.SqlBak
{
    /// <summary>
    /// The accessor returns the property value as object; the mutator takes the target and the new
    /// value.
    /// </summary>
    public delegate object AccessorDelegate(object target);
    public delegate void MutatorDelegate(object target, object value);

    public static class DynamicMethodFactory
    {
        /// <summary>
        /// Create a strongly typed Mutator delegate via IL
        /// </summary>
        public static MutatorDelegate CreateMutatorDelegate(PropertyInfo pInfo)
        {
            MethodInfo setMethod = pInfo.GetSetMethod();

            // GetSetMethod with no arguments finds only a public setter.
            if (setMethod == null)
                return null;

            Type[] args = new Type[2];
            args[0] = args[1] = typeof(object);

            // Passing DeclaringType as the owner attaches the dynamic method to that type.
            DynamicMethod dynamic = new DynamicMethod("_Set" + pInfo.Name + "_",
                                                      typeof(void), args, pInfo.DeclaringType);

            ILGenerator il = dynamic.GetILGenerator();

            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Castclass, pInfo.DeclaringType);
            il.Emit(OpCodes.Ldarg_1);

            Type ConvertType = typeof(Convert);

            // Class-typed values are cast, and int and bool are converted from text with Convert,
            // so "42" sets 42 and "true" sets true. Any other value type is unboxed, so the value
            // must be a boxed instance of exactly that type.
            if (pInfo.PropertyType.IsClass)
                il.Emit(OpCodes.Castclass, pInfo.PropertyType);
            else if (pInfo.PropertyType == typeof(int))
                il.EmitCall(OpCodes.Call,
                    ConvertType.GetMethod("ToInt32", new Type[] { typeof(string) }), (Type[])null);
            else if (pInfo.PropertyType == typeof(bool))
                il.EmitCall(OpCodes.Call,
                    ConvertType.GetMethod("ToBoolean", new Type[] { typeof(string) }), (Type[])null);
            else
                il.Emit(OpCodes.Unbox_Any, pInfo.PropertyType);

            il.EmitCall(OpCodes.Callvirt, setMethod, (Type[])null);
            il.Emit(OpCodes.Ret);

            return (MutatorDelegate) dynamic.CreateDelegate(typeof(MutatorDelegate));
        }

        /// <summary>
        /// Create a strongly typed Accessor delegate via IL
        /// </summary>
        public static AccessorDelegate CreateAccessorDelegate(PropertyInfo pInfo)
        {
            MethodInfo getMethod = pInfo.GetGetMethod();

            if (getMethod == null)
                return null;

            Type[] args = new Type[1];
            args[0] = typeof(object);

            DynamicMethod dynamic = new DynamicMethod("_Get" + pInfo.Name + "_",
                                                      typeof(object), args, pInfo.DeclaringType);

            ILGenerator il = dynamic.GetILGenerator();

            il.DeclareLocal(typeof(object));

            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Castclass, pInfo.DeclaringType);

            il.EmitCall(OpCodes.Callvirt, getMethod, (Type[])null);
            
            // Non-class results are boxed to fit the object return type; class results are
            // returned as they are.
            if (! pInfo.PropertyType.IsClass)
                il.Emit(OpCodes.Box, pInfo.PropertyType);

            il.Emit(OpCodes.Ret);

            return (AccessorDelegate) dynamic.CreateDelegate(typeof(AccessorDelegate));
        }
    }
}
