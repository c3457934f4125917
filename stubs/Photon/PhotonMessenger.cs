// Part of the PUN classic stand-in: how PUN's callbacks and RPCs reach the scripts.
// What it does here: SendToAll calls the named method (any access level, found on the object's own
// class first, then its bases) on every live MonoBehaviour, as PUN does by sending a message to
// every GameObject; a method with no parameters is called without the arguments, as Unity's
// SendMessage does. An exception thrown in a callback is logged as an error and the others still
// run. FindRpc picks the [PunRPC] method a PhotonView.RPC call fits, with an optional trailing
// PhotonMessageInfo parameter.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

internal static class PhotonMessenger
{
    private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

    /// <summary>Calls methodName with args on every live MonoBehaviour that has such a method.</summary>
    internal static void SendToAll(string methodName, params object[] args)
    {
        foreach (UnityEngine.MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
        {
            Send(behaviour, methodName, args);
        }
    }

    /// <summary>Calls methodName with args on the MonoBehaviours of one GameObject.</summary>
    internal static void SendToGameObject(GameObject go, string methodName, params object[] args)
    {
        if (go == null)
        {
            return;
        }
        foreach (UnityEngine.MonoBehaviour behaviour in go.GetComponents<UnityEngine.MonoBehaviour>())
        {
            Send(behaviour, methodName, args);
        }
    }

    private static void Send(UnityEngine.MonoBehaviour behaviour, string methodName, object[] args)
    {
        if (behaviour == null)
        {
            return;
        }
        if (args == null)
        {
            args = new object[0];
        }
        foreach (MethodInfo method in Methods(behaviour.GetType(), methodName))
        {
            object[] callArgs;
            if (method.GetParameters().Length == 0)
            {
                callArgs = null;
            }
            else if (!TryBuildArgs(method.GetParameters(), args, false, out callArgs))
            {
                continue;
            }
            try
            {
                method.Invoke(behaviour, callArgs);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(string.Format("{0}.{1}: {2}", behaviour.GetType().Name, methodName, e.InnerException ?? e));
            }
            return;
        }
    }

    /// <summary>
    /// Finds the [PunRPC] method named methodName on type (most derived first) that takes args,
    /// or args followed by a PhotonMessageInfo; exact types first, then numeric and enum conversions.
    /// </summary>
    internal static bool FindRpc(Type type, string methodName, object[] args, PhotonMessageInfo info, out MethodInfo found, out object[] callArgs)
    {
        MethodInfo[] methods = Methods(type, methodName);
        for (int pass = 0; pass < 2; pass++)
        {
            bool convert = pass == 1;
            foreach (MethodInfo method in methods)
            {
                if (!Attribute.IsDefined(method, typeof(PunRPC), true))
                {
                    continue;
                }
                ParameterInfo[] ps = method.GetParameters();
                if (ps.Length == args.Length && TryBuildArgs(ps, args, convert, out callArgs))
                {
                    found = method;
                    return true;
                }
                if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
                {
                    ParameterInfo[] leading = new ParameterInfo[args.Length];
                    Array.Copy(ps, leading, args.Length);
                    object[] leadingArgs;
                    if (TryBuildArgs(leading, args, convert, out leadingArgs))
                    {
                        callArgs = new object[ps.Length];
                        Array.Copy(leadingArgs, callArgs, args.Length);
                        callArgs[args.Length] = info;
                        found = method;
                        return true;
                    }
                }
            }
        }
        found = null;
        callArgs = null;
        return false;
    }

    internal static string DescribeTypes(object[] args)
    {
        string[] names = new string[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            names[i] = args[i] == null ? "null" : args[i].GetType().Name;
        }
        return string.Join(", ", names);
    }

    /// <summary>Instance methods of that name on type and its bases, most derived first, overridden ones left out.</summary>
    private static MethodInfo[] Methods(Type type, string methodName)
    {
        KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, methodName);
        MethodInfo[] methods;
        lock (methodCache)
        {
            if (methodCache.TryGetValue(key, out methods))
            {
                return methods;
            }
        }
        List<MethodInfo> list = new List<MethodInfo>();
        HashSet<MethodInfo> seenDefinitions = new HashSet<MethodInfo>();
        for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour) && t != typeof(object); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(Flags))
            {
                if (m.Name != methodName || m.IsGenericMethodDefinition)
                {
                    continue;
                }
                MethodInfo definition = m.GetBaseDefinition();
                if (m.IsVirtual && !seenDefinitions.Add(definition))
                {
                    continue;
                }
                list.Add(m);
            }
        }
        methods = list.ToArray();
        lock (methodCache)
        {
            methodCache[key] = methods;
        }
        return methods;
    }

    /// <summary>Fits args to the parameters; missing trailing parameters must be optional.</summary>
    private static bool TryBuildArgs(ParameterInfo[] ps, object[] args, bool convert, out object[] callArgs)
    {
        callArgs = null;
        if (args.Length > ps.Length)
        {
            return false;
        }
        object[] result = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            if (i >= args.Length)
            {
                if (!ps[i].IsOptional)
                {
                    return false;
                }
                result[i] = ps[i].DefaultValue is DBNull ? Type.Missing : ps[i].DefaultValue;
                continue;
            }
            object value;
            if (!TryFit(args[i], ps[i].ParameterType, convert, out value))
            {
                return false;
            }
            result[i] = value;
        }
        callArgs = result;
        return true;
    }

    private static bool TryFit(object arg, Type type, bool convert, out object value)
    {
        value = arg;
        if (type.IsByRef)
        {
            return false;
        }
        if (arg == null)
        {
            return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
        }
        if (type.IsInstanceOfType(arg))
        {
            return true;
        }
        if (!convert)
        {
            return false;
        }
        Type target = Nullable.GetUnderlyingType(type) ?? type;
        try
        {
            if (target.IsEnum && IsInteger(arg.GetType()))
            {
                value = Enum.ToObject(target, arg);
                return true;
            }
            if (IsNumber(target) && (IsNumber(arg.GetType()) || arg.GetType().IsEnum))
            {
                value = Convert.ChangeType(arg, target);
                return true;
            }
        }
        catch (Exception)
        {
        }
        return false;
    }

    private static bool IsInteger(Type t)
    {
        return t == typeof(int) || t == typeof(short) || t == typeof(byte) || t == typeof(long)
            || t == typeof(sbyte) || t == typeof(ushort) || t == typeof(uint) || t == typeof(ulong);
    }

    private static bool IsNumber(Type t)
    {
        return IsInteger(t) || t == typeof(float) || t == typeof(double) || t == typeof(decimal);
    }
}
