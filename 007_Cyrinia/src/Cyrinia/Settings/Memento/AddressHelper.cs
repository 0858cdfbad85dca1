/*
 * Converts between a managed object reference and an IntPtr by overlaying two reference fields at
 * the same offset in an explicit-layout struct, so writing through one view and reading through
 * the other reinterprets the same bits. Both directions share a single holder, so each conversion
 * runs under one lock.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Cyrinia.Settings.Memento
{
    /// <summary>
    /// Provides methods to get the address and instance of an object
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class AddressHelper
    {
        private static object Lock = new object();
        private static TypePunIntPtr pun;

        static AddressHelper()
        {
            pun = default;
            // The holder must exist before any call, since both methods write through pun.target.
            pun.target = new TypePunObj();
        }

        public static IntPtr GetAddress(object obj)
        {
            IntPtr ptr = default;

            lock (Lock)
            {
                pun.target.target = obj;
                ptr = pun.intPtr.ptr;
                // Clearing the slot stops the shared holder from keeping obj referenced after the
                // call returns.
                pun.target.target = null;
            }

            return ptr;
        }
        public static T GetInstance<T>(IntPtr address)
        {
            T instance = default;

            lock (Lock)
            {
                pun.intPtr.ptr = address;
                instance = (T)pun.target.target;
                pun.target.target = null;
            }

            return instance;
        }

        [StructLayout(LayoutKind.Explicit)]
        private struct TypePunIntPtr
        {
            [FieldOffset(0)] public TypePunObj target;
            [FieldOffset(0)] public TypePunPtr intPtr;
        }

        private class TypePunObj
        {
            public object target;
        }
        private class TypePunPtr
        {
            public IntPtr ptr;
        }
    }
}
