// Module1.cs
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Threading;

internal partial class Module1
{
    /// <summary>
    /// Only the reset method in this class writes this field; it sets the value back to kBegin. The
    /// FixedAddressValueType attribute keeps each field marked with it at one fixed address.
    /// </summary>
    [FixedAddressValueType]
    internal static d.Progress vtablesProgress;

    [FixedAddressValueType]
    internal static int uninitialized;

    [FixedAddressValueType]
    internal static d.Progress nativeProgress;

    [FixedAddressValueType]
    internal static int entered;

    [FixedAddressValueType]
    internal static d.Progress perProcessProgress;

    [FixedAddressValueType]
    internal static bool domainFlag;

    [FixedAddressValueType]
    internal static d.Progress perAppDomainProgress;

    /// <summary>
    /// This holds the end of the app-domain exit list as an encoded pointer. _initatexit_app_domain
    /// sets it to the start of the list, and _atexit_helper moves it forward each time it appends
    /// an entry.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// This is the raw GCHandle pointer that GetLockHandle reads and SetLockObject clears. A null
    /// value means that no lock handle is available.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* lockHandle;

    /// <summary>
    /// This counts the users of the shared lock object. AddLockRef resets it to zero when it
    /// creates a new object, and RemoveLockRef frees the object when the count drops back to zero.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockRefCount;

    /// <summary>
    /// This is the capacity of the app-domain exit list in four-byte units, so the initial value of
    /// 32 matches the 128-byte block allocated for the list. _atexit_helper grows this value when
    /// the list is full.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;

    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// __scrt_is_safe_for_managed_code is the only reader here. It treats the values 0 and 1 as not
    /// safe.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __scrt_native_dllmain_reason;

    [FixedAddressValueType]
    internal static __scrt_native_startup_state __scrt_current_native_startup_state;

    [FixedAddressValueType]
    internal static bool lq;

    [FixedAddressValueType]
    internal static bool lx;

    [FixedAddressValueType]
    internal static bool lo;

    [FixedAddressValueType]
    internal static bool lu;

    /// <summary>
    /// In this class, InitializeLanguageSupport increments this counter, while DomainUnload and
    /// Cleanup decrement it. The decrement that reaches zero is the one that calls vw().
    /// </summary>
    [FixedAddressValueType]
    internal static int lr;

    /// <summary>
    /// This holds the encoded start of the module exit list. Every read has to pass through
    /// DecodePointer before the pointer is used.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_m;

    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_m;

    [FixedAddressValueType]
    internal static uint __exit_list_size_m;

    /// <summary>
    /// The buffer is allocated once during type initialisation with StringToHGlobalUni.
    /// GetStringProperty returns this same pointer whenever a value is null, so every null result
    /// shares the one buffer and does not get a fresh allocation.
    /// </summary>
    internal static unsafe char* emptyStringProperty = ToWideChar(string.Empty);

    /// <summary>
    /// GetByteArrayProperty returns this shared buffer, in the same way, when a property value is
    /// null.
    /// </summary>
    internal static unsafe char* emptyByteArrayProperty = ToWideChar(string.Empty);
    
    /// <summary>
    /// _atexit_helper uses DecodePointer to turn the stored list pointers back into usable
    /// addresses before it reads or grows the list.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer", SetLastError = false)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern unsafe void* DecodePointer(void* _Ptr);

    /// <summary>
    /// EncodePointer is applied to every list pointer before it is written to the static fields.
    /// The matching DecodePointer call is therefore required on each read.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer", SetLastError = false)]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* EncodePointer(void* _Ptr);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteBuffer(void* @object, uint size);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void delete(void* @object, uint size)
    {
        Marshal.FreeHGlobal((nint)@object);
    }

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__std_exception_destroy", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_destroy(__std_exception_data* param1);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__std_exception_copy", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_copy(__std_exception_data* @value, __std_exception_data* param2);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void delete(void* @object)
    {
        Marshal.FreeHGlobal((nint)@object);
    }

    /// <summary>
    /// Native-style allocations in this class go through this method and are backed by the HGlobal
    /// heap. AllocHGlobal throws OutOfMemoryException on failure and does not return zero.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void* @new(uint size)
    {
        return (void*)Marshal.AllocHGlobal((nint)size);
    }

    [DllImport("VCRUNTIME140.dll", EntryPoint = "_CxxThrowException", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* a, _s__ThrowInfo* f);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* NewBuffer(uint size);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteBuffer(void* @object);

    [DllImport("KERNEL32.dll", EntryPoint = "WideCharToMultiByte", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WideCharToMultiByte(
        uint CodePage, uint dwFlags, char* lpWideCharStr, int cchWideChar,
        sbyte* lpMultiByteStr, int cbMultiByte,
        sbyte* lpDefaultChar, int* lpUseDefaultChar);

    [DllImport("ucrtbase.dll", EntryPoint = "free", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeNarrowString(sbyte* result);

    [DllImport("ucrtbase.dll", EntryPoint = "_invalid_parameter_noinfo_noreturn", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo_noreturn();

    [DllImport("VCRUNTIME140.dll", EntryPoint = "memmove", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* destination, void* source, uint count);

    [DllImport("ucrtbase.dll", EntryPoint = "abort", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__CxxUnregisterExceptionObject", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* pExcept, int frameInfo);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__CxxQueryExceptionSize", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__CxxDetectRethrow", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxDetectRethrow(void* pExcept);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__CxxRegisterExceptionObject", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* pExcept, void* frameInfo);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__CxxExceptionFilter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxExceptionFilter(void* ExceptionPointers, void* pType, int adjectives, void* pFrameInfo);

    [DllImport("msvcp140.dll", EntryPoint = "_Xtime_get_ticks", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern long _Xtime_get_ticks();

    [DllImport("VCRUNTIME140.dll", EntryPoint = "_purecall", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void ReportFatalError();

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__FrameUnwindFilter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* @object);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__current_exception_context", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception_context();

    [DllImport("ucrtbase.dll", EntryPoint = "terminate", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__current_exception", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    [DllImport("ucrtbase.dll", EntryPoint = "_cexit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [DllImport("KERNEL32.dll", EntryPoint = "Sleep", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint dwMilliseconds);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_wait(uint a);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_notify();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_unlock();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_lock();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern bool vb();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern bool vc();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void vf();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void vt(d.LanguageSupport* a);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void vw();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _app_exit_callback();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _exit_callback();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void StoreLockObject(object value);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern object GetLockObject();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void FreeLockObject();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void ThrowBadArrayNewLength();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void qr(std.aj* a);

    internal static unsafe void DestroyCollectionProperty(ICollectionProperty* param1)
    {
    }

    /// <summary>
    /// The object stores a GCHandle at byte offset 4. The count comes from the CollectionBase that
    /// this handle points to.
    /// </summary>
    internal static unsafe int CollectionPropertyGetCount(CollectionPropertyImpl* a)
    {
        return (int)CollectionHandleTarget((l*)((nint)a + 4)).Count;
    }

    /// <summary>
    /// The method concatenates the string form of every element, putting the separator only between
    /// elements. For example, the elements "a", "b" and "c" with ", " give "a, b, c". An empty
    /// collection yields a newly allocated empty wide string.
    /// </summary>
    internal static unsafe char* CollectionPropertyJoin(CollectionPropertyImpl* a, char* p_Separator)
    {
        string text = string.Empty;
        l* handle = (l*)((nint)a + 4);
        if (CollectionHandleTarget(handle).Count > 0)
        {
            string separator = new string(p_Separator);
            // The flag is true only before the first element is appended, which keeps a separator
            // from appearing at the front.
            bool flag = true;
            IEnumerator enumerator = ((IEnumerable)CollectionHandleValue(handle)).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    object current = enumerator.Current;
                    if (!flag)
                    {
                        string text2 = text;
                        text = text2 + separator;
                    }
                    string text3 = text;
                    text = text3 + current.ToString();
                    flag = false;
                }
            }
            finally
            {
                // This disposes the enumerator when it supports IDisposable, matching what a
                // foreach loop does. It also runs when ToString throws partway through.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }
        return ToWideChar(text);
    }

    [SecuritySafeCritical]
    internal static unsafe CollectionBase CollectionHandleTarget(l* a)
    {
        // The slot holds a pointer-sized GCHandle value. Converting it back to a GCHandle gives
        // the managed object that the handle keeps alive.
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (CollectionBase)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe CollectionBase CollectionHandleValue(l* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (CollectionBase)gCHandle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeCollectionHandle(l* a)
    {
        // Free releases the managed object for collection. Writing zero to the slot afterwards
        // marks that the handle is no longer held.
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(int *)a = 0;
    }

    internal static unsafe void DestroyDateTimeOffset(IDateTimeOffset* a)
    {
    }

    [SecuritySafeCritical]
    internal static unsafe ValueType ValueTypeHandleTarget(ae* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (ValueType)gCHandle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeValueTypeHandle(ae* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(int *)a = 0;
    }

    /// <summary>
    /// The method allocates a 12-byte block and constructs the PowerShell wrapper inside it. The
    /// finally block frees the block only when construction threw, because the flag is still false
    /// in that case; the exception still propagates to the caller.
    /// </summary>
    internal static unsafe IPowerShell* CreatePowerShell([MarshalAs(UnmanagedType.U1)] bool p_ExecutionPolicyUnrestricted)
    {
        PowerShellImpl* ptr = (PowerShellImpl*)@new(12u);
        bool flag = false;
        PowerShellImpl* result;
        try
        {
            if (ptr != null)
            {
                result = ConstructPowerShell(ptr, p_ExecutionPolicyUnrestricted);
            }
            else
            {
                result = null;
            }
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                // The flag is set only after construction returns. Reaching this line therefore
                // means construction failed, and the block is released before the exception leaves
                // the method.
                delete((void*)ptr, 8u);
            }
        }
        return (IPowerShell*)result;
    }

    internal static unsafe PowerShellImpl* ConstructPowerShell(PowerShellImpl* a, [MarshalAs(UnmanagedType.U1)] bool p_ExecutionPolicyUnrestricted)
    {
        // Each call starts from a fresh default session state. Settings made here affect only the
        // PowerShell instance created in this call.
        InitialSessionState state = InitialSessionState.CreateDefault();
        // The Unrestricted policy is applied only when the caller asks for it and the process runs
        // on Windows. In every other case the default policy from CreateDefault stays unchanged.
        if (p_ExecutionPolicyUnrestricted && OperatingSystem.IsWindows())
        {
            state.ExecutionPolicy = Microsoft.PowerShell.ExecutionPolicy.Unrestricted;
        }
        // This first allocates a GCHandle with a null target at offset 4 and then points that
        // handle at a new PowerShell instance. Every later call reaches the instance through this
        // handle.
        SetPowerShellHandle(AllocPowerShellHandle((bm*)((nint)a + 4)), PowerShell.Create(state));
        return a;
    }
    
    internal static int GetIPowerShellVersion()
    {
        return 6;
    }

    /// <summary>
    /// The pointer must reference a NUL-terminated UTF-16 string. The managed copy ends at the
    /// first NUL character.
    /// </summary>
    internal static unsafe string ToSystemString(char* p_String)
    {
        return new string(p_String);
    }

    /// <summary>
    /// The result is a new HGlobal buffer that belongs to whoever receives it. A null string
    /// returns a null pointer, because StringToHGlobalUni gives zero for null.
    /// </summary>
    internal static unsafe char* ToWideChar(string p_String)
    {
        return (char*)Marshal.StringToHGlobalUni(p_String);
    }

    internal static unsafe void ReleaseBuffer(msclr.interop.details.ba* a)
    {
        DeleteBuffer(*(void**)a);
    }

    internal static unsafe void DestroyStringValue(std.m* a)
    {
    }

    internal static unsafe void DestroyStringStorage(std.n._Bxty* a)
    {
    }

    internal static unsafe uint GetMaxSize(std.k* a)
    {
        return 2147483646u;
    }

    internal static unsafe char* AllocateChars(std.o* a, uint _Count)
    {
        // Any count above int.MaxValue is rejected before it is doubled. This keeps _Count * 2
        // within the uint range.
        bool flag = _Count > 2147483647u;
        if (flag)
        {
            ThrowBadArrayNewLength();
        }
        uint num = _Count * 2u;
        void* result;
        // For example, 3000 characters need 6000 bytes and take the aligned path, while 10
        // characters need 20 bytes and use a plain @new.
        if (num >= 4096u)
        {
            result = AllocateAligned(num);
        }
        else
        {
            if (num != 0u)
            {
                result = @new(num);
            }
            else
            {
                result = null;
            }
        }
        return (char*)result;
    }

    /// <summary>
    /// The method over-allocates by 35 bytes so that it can return a pointer aligned to 32 bytes.
    /// The raw allocation address is kept in the eight bytes just below the returned pointer.
    /// </summary>
    internal static unsafe void* AllocateAligned(uint _Bytes)
    {
        uint value = _Bytes + 35u;
        // The sum wraps past uint.MaxValue only for very large requests. In that case it ends up
        // less than or equal to _Bytes, and the request is rejected.
        if (value <= _Bytes)
        {
            ThrowBadArrayNewLength();
        }
        nuint num = (nuint)@new(value);
        bool flag = num != 0u;
        void* result;
        if (flag)
        {
            // The raw address plus 35 is rounded down to a multiple of 32. For example, a raw
            // block at 0x1000 gives 0x1023, which rounds down to 0x1020; the gap is always at
            // least 8 bytes, so the header fits.
            void* ptr = (void*)(num + 35u & ~(nuint)31u);
            *(nuint*)((byte*)ptr - 8) = num;
            result = ptr;
        }
        else
        {
            _invalid_parameter_noinfo_noreturn();
            result = null;
        }
        return result;
    }
   
    internal static unsafe void ReleasePSStream(IPSStream* p_Collection)
    {
        delete((void*)p_Collection, 4u);
    }

    internal static void CallAbort()
    {
        abort();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasProperty(NativePSPropertyReader* a, char* p_Name)
    {
        // The Properties indexer returns null for a name that does not exist. This reports whether
        // the property is present without reading its value.
        return GetPSObject((BasePSPropertyReader*)a).Properties[ToSystemString(p_Name)] != null;
    }

    /// <summary>
    /// When the property value is null, the method returns the shared emptyStringProperty buffer;
    /// otherwise it returns a new HGlobal copy of Value.ToString(). The property has to exist,
    /// because the indexer returns null for a missing name and the Value access then throws.
    /// </summary>
    internal static unsafe char* GetStringProperty(NativePSPropertyReader* a, char* p_Name)
    {
        char* result = emptyStringProperty;
        string name = ToSystemString(p_Name);
        PSMemberInfo value = GetPSObject((BasePSPropertyReader*)a).Properties[name];
        if (((PSMemberInfo)GetPSObject((BasePSPropertyReader*)a).Properties[name]).Value != null)
        {
            result = ToWideChar(((PSMemberInfo)GetPSObject((BasePSPropertyReader*)a).Properties[name]).Value.ToString());
        }
        return result;
    }

    internal static unsafe char* GetByteArrayProperty(NativePSPropertyReader* a, char* p_Name)
    {
        char* result = emptyByteArrayProperty;
        string name = ToSystemString(p_Name);
        PSMemberInfo value = GetPSObject((BasePSPropertyReader*)a).Properties[name];
        if (((PSMemberInfo)GetPSObject((BasePSPropertyReader*)a).Properties[name]).Value != null)
        {
            // The value has to be a byte[]; any other type throws InvalidCastException. The bytes
            // come back as Base64 text in a new wide-string buffer, so the bytes {1, 2, 3} become
            // "AQID".
            result = ToWideChar(Convert.ToBase64String((byte[])((PSMemberInfo)GetPSObject((BasePSPropertyReader*)a).Properties[name]).Value));
        }
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetBoolProperty(NativePSPropertyReader* a, char* p_Name)
    {
        bool result = false;
        string name = ToSystemString(p_Name);
        if (((PSMemberInfo)GetPSObject((BasePSPropertyReader*)a).Properties[name]).Value != null)
        {
            // Convert.ToBoolean accepts both booleans and strings, so for example the string
            // "True" gives true. A null value is treated as false.
            result = Convert.ToBoolean(((PSMemberInfo)GetPSObject((BasePSPropertyReader*)a).Properties[name]).Value);
        }
        return result;
    }

    internal static unsafe int GetIntProperty(NativePSPropertyReader* a, char* p_Name)
    {
        int result = 0;
        string name = ToSystemString(p_Name);
        if (((PSMemberInfo)GetPSObject((BasePSPropertyReader*)a).Properties[name]).Value != null)
        {
            // Convert.ToInt32 converts compatible values, so for example the string "42" gives 42.
            // A value outside the int range throws OverflowException.
            result = Convert.ToInt32(((PSMemberInfo)GetPSObject((BasePSPropertyReader*)a).Properties[name]).Value);
        }
        return result;
    }

    internal static unsafe long GetLongProperty(NativePSPropertyReader* a, char* p_Name)
    {
        long result = 0L;
        string name = ToSystemString(p_Name);
        if (((PSMemberInfo)GetPSObject((BasePSPropertyReader*)a).Properties[name]).Value != null)
        {
            result = Convert.ToInt64(((PSMemberInfo)GetPSObject((BasePSPropertyReader*)a).Properties[name]).Value);
        }
        return result;
    }

    /// <summary>
    /// The method returns null when the property value is null. Otherwise it wraps the value, which
    /// must derive from CollectionBase, in a newly allocated 12-byte object that holds a GCHandle.
    /// The allocate-then-construct pattern matches CreatePowerShell.
    /// </summary>
    internal static unsafe ICollectionProperty* GetCollectionProperty(NativePSPropertyReader* a, char* p_Name)
    {
        ICollectionProperty* result = null;
        string name = ToSystemString(p_Name);
        if (((PSMemberInfo)GetPSObject((BasePSPropertyReader*)a).Properties[name]).Value != null)
        {
            CollectionBase log = (CollectionBase)((PSMemberInfo)GetPSObject((BasePSPropertyReader*)a).Properties[name]).Value;
            CollectionPropertyImpl* ptr = (CollectionPropertyImpl*)@new(12u);
            bool flag = false;
            CollectionPropertyImpl* ptr2;
            try
            {
                if (ptr != null)
                {
                    ptr2 = ConstructCollectionProperty(ptr, log);
                }
                else
                {
                    ptr2 = null;
                }
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    delete((void*)ptr, 8u);
                }
            }
            result = (ICollectionProperty*)ptr2;
        }
        return result;
    }

    /// <summary>
    /// A new GCHandle is stored at offset 4. This keeps the collection alive until
    /// FreeCollectionHandle releases the handle.
    /// </summary>
    internal static unsafe CollectionPropertyImpl* ConstructCollectionProperty(CollectionPropertyImpl* a, CollectionBase p_Collection)
    {
        *(nint *)((nint)a + 4) = (nint)GCHandle.Alloc(p_Collection);
        return a;
    }

    internal static unsafe void DestroyVariantBase(boost.bf* a)
    {
    }

    /// <summary>
    /// The first int of the variant is the discriminator, and the stored value starts at offset 8.
    /// A negative discriminator maps to -1 - which, so -1 becomes 0 and -3 becomes 2, before the
    /// visitor runs.
    /// </summary>
    internal static unsafe void DestroyVariantContent(boost.bd* a, boost.detail.variant.destroyer* visitor)
    {
        int which = *(int*)a;
        int num;
        if (which < 0)
        {
            num = -1 - which;
        }
        else
        {
            num = which;
        }
        VisitDestroy(which, num, visitor, (void*)((nint)a + 8));
    }

    internal static unsafe void VisitDestroy(int internal_which, int logical_which, boost.detail.variant.destroyer* visitor, void* storage)
    {
        // Logical indices 0 through 9 are accepted without doing any work. Any other index ends
        // the process through abort.
        if (logical_which >= 0 && logical_which <= 9)
        {
            return;
        }
        Unreachable();
    }

    internal static void Unreachable()
    {
        CallAbort();
    }

    internal static unsafe void DestroyPowerShellInterface(IPowerShell* a)
    {
    }

    /// <summary>
    /// This forwards to PowerShell.Stop on the instance held at offset 4.
    /// </summary>
    internal static unsafe void Stop(PowerShellImpl* a)
    {
        PowerShellHandleTarget((bm*)((nint)a + 4)).Stop();
    }

    /// <summary>
    /// This appends a positional argument to the most recently added command. Like each Add method
    /// below it, it returns the same object so that calls can be chained.
    /// </summary>
    internal static unsafe IPowerShell* AddArgument(PowerShellImpl* a, char* p_Argument)
    {
        PowerShellHandleTarget((bm*)((nint)a + 4)).AddArgument(ToSystemString(p_Argument));
        return (IPowerShell*)a;
    }

    internal static unsafe IPowerShell* AddCommand(PowerShellImpl* a, char* p_Command)
    {
        PowerShellHandleTarget((bm*)((nint)a + 4)).AddCommand(ToSystemString(p_Command));
        return (IPowerShell*)a;
    }

    /// <summary>
    /// The overload that takes only a name adds a switch parameter with no value.
    /// </summary>
    internal static unsafe IPowerShell* AddParameter(PowerShellImpl* a, char* p_Name)
    {
        PowerShellHandleTarget((bm*)((nint)a + 4)).AddParameter(ToSystemString(p_Name));
        return (IPowerShell*)a;
    }

    /// <summary>
    /// The value is passed as a managed string. Any conversion to the parameter's real type is left
    /// to PowerShell's binding.
    /// </summary>
    internal static unsafe IPowerShell* AddParameter(PowerShellImpl* a, char* p_Name, char* p_Value)
    {
        PowerShellHandleTarget((bm*)((nint)a + 4)).AddParameter(ToSystemString(p_Name), (object)ToSystemString(p_Value));
        return (IPowerShell*)a;
    }

    internal static unsafe IPowerShell* AddScript(PowerShellImpl* a, char* p_Script)
    {
        PowerShellHandleTarget((bm*)((nint)a + 4)).AddScript(ToSystemString(p_Script));
        return (IPowerShell*)a;
    }

    /// <summary>
    /// This starts a new statement, so commands added after it do not join the current pipeline.
    /// </summary>
    internal static unsafe IPowerShell* AddStatement(PowerShellImpl* a)
    {
        PowerShellHandleTarget((bm*)((nint)a + 4)).AddStatement();
        return (IPowerShell*)a;
    }

    /// <summary>
    /// The method runs the pipeline synchronously and pins the resulting Collection&lt;PSObject&gt;
    /// with a new GCHandle at offset 4 of a fresh 12-byte block. The caller receives this block and
    /// owns it.
    /// </summary>
    internal static unsafe IPSObjectCollection* Invoke(PowerShellImpl* a)
    {
        PSObjectCollectionImpl* result = (PSObjectCollectionImpl*)@new(12u);
        *(nint *)((nint)result + 4) = (nint)GCHandle.Alloc(PowerShellHandleTarget((bm*)((nint)a + 4)).Invoke());
        return (IPSObjectCollection*)result;
    }

    internal static unsafe IPSStream* GetStream(PowerShellImpl* a, IPSStream.StreamType p_Type)
    {
        return CreatePSStream(PowerShellHandleValue((bm*)((nint)a + 4)), p_Type);
    }

    /// <summary>
    /// The six streams are placed in a fixed order, so the numeric StreamType picks an entry: 0 is
    /// Warning, 1 Verbose, 2 Progress, 3 Information, 4 Error and 5 Debug. A value outside 0 to 5
    /// throws IndexOutOfRangeException.
    /// </summary>
    internal static unsafe IPSStream* CreatePSStream(PowerShell p_PowerShell, IPSStream.StreamType p_Type)
    {
        PSDataStreams streams = p_PowerShell.Streams;
        object[] stream = { streams.Warning, streams.Verbose, streams.Progress, streams.Information, streams.Error, streams.Debug };
        IPSStream* result = (IPSStream*)@new(12u);
        *(nint *)((nint)result + 4) = (nint)GCHandle.Alloc(stream[(int)p_Type]);
        return result;
    }

    [SecuritySafeCritical]
    internal static unsafe PowerShell PowerShellHandleTarget(bm* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (PowerShell)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe PowerShell PowerShellHandleValue(bm* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (PowerShell)gCHandle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe bm* SetPowerShellHandle(bm* a, PowerShell t)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = t;
        return a;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreePowerShellHandle(bm* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(int *)a = 0;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe bm* AllocPowerShellHandle(bm* a)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(nint *)a = intPtr;
        return a;
    }

    internal static unsafe void DestroyStringContainer(std.aw* a)
    {
        qr((std.aj*)a);
    }

    internal static unsafe void DestroyPSObjectCollectionInterface(IPSObjectCollection* a)
    {
    }

    internal static unsafe int PSObjectCollectionGetCount(PSObjectCollectionImpl* a)
    {
        return (int)PSObjectsHandleTarget((bt*)((nint)a + 4)).Count;
    }

    /// <summary>
    /// The method builds a new property reader: it allocates a null-target handle at offset 4 and
    /// then points that handle at the item. An index outside the collection makes the
    /// Collection&lt;PSObject&gt; indexer throw ArgumentOutOfRangeException.
    /// </summary>
    internal static unsafe IPSObjectPropertyReader* PSObjectCollectionGetItem(PSObjectCollectionImpl* a, int p_Index)
    {
        NativePSPropertyReader* result = (NativePSPropertyReader*)@new(12u);
        AllocObjectHandle((bu*)((nint)result + 4));
        SetPSObject((BasePSPropertyReader*)result, PSObjectsHandleValue((bt*)((nint)a + 4))[p_Index]);
        return (IPSObjectPropertyReader*)result;
    }

    [SecuritySafeCritical]
    internal static unsafe Collection<PSObject> PSObjectsHandleTarget(bt* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (Collection<PSObject>)gCHandle.Target;
    }
    
    [SecuritySafeCritical]
    internal static unsafe Collection<PSObject> PSObjectsHandleValue(bt* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (Collection<PSObject>)gCHandle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreePSObjectsHandle(bt* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(int *)a = 0;
    }

    internal static unsafe void DestroyPropertyReaderInterface(IPSObjectPropertyReader* a)
    {
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeObjectHandle(bu* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(int *)a = 0;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe bu* AllocObjectHandle(bu* a)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(nint *)a = intPtr;
        return a;
    }

    /// <summary>
    /// The stream readers below share one pattern. The count comes from the pinned
    /// PSDataCollection, and each item at an index is rendered with its own ToString into a new
    /// HGlobal wide string.
    /// </summary>
    internal static unsafe int WarningCount(WarningStreamImpl* a)
    {
        return (int)WarningHandleTarget((cf*)((nint)a + 4)).Count;
    }

    internal static unsafe char* WarningAt(WarningStreamImpl* a, int p_Index)
    {
        return ToWideChar(WarningHandleValue((cf*)((nint)a + 4))[p_Index].ToString());
    }

    internal static unsafe int VerboseCount(VerboseStreamImpl* a)
    {
        return (int)VerboseHandleTarget((cg*)((nint)a + 4)).Count;
    }

    internal static unsafe char* VerboseAt(VerboseStreamImpl* a, int p_Index)
    {
        return ToWideChar(VerboseHandleValue((cg*)((nint)a + 4))[p_Index].ToString());
    }

    internal static unsafe int ProgressCount(ProgressStreamImpl* a)
    {
        return (int)ProgressHandleTarget((ch*)((nint)a + 4)).Count;
    }

    internal static unsafe char* ProgressAt(ProgressStreamImpl* a, int p_Index)
    {
        return ToWideChar(ProgressHandleValue((ch*)((nint)a + 4))[p_Index].ToString());
    }

    internal static unsafe int InformationCount(InformationStreamImpl* a)
    {
        return (int)InformationHandleTarget((ci*)((nint)a + 4)).Count;
    }

    internal static unsafe char* InformationAt(InformationStreamImpl* a, int p_Index)
    {
        return ToWideChar(InformationHandleValue((ci*)((nint)a + 4))[p_Index].ToString());
    }

    internal static unsafe int ErrorCount(ErrorStreamImpl* a)
    {
        return (int)ErrorHandleTarget((cj*)((nint)a + 4)).Count;
    }

    internal static unsafe char* ErrorAt(ErrorStreamImpl* a, int p_Index)
    {
        return ToWideChar(ErrorHandleValue((cj*)((nint)a + 4))[p_Index].ToString());
    }

    internal static unsafe int DebugCount(DebugStreamImpl* a)
    {
        return (int)DebugHandleTarget((ck*)((nint)a + 4)).Count;
    }

    internal static unsafe char* DebugAt(DebugStreamImpl* a, int p_Index)
    {
        return ToWideChar(DebugHandleValue((ck*)((nint)a + 4))[p_Index].ToString());
    }

    [SecuritySafeCritical]
    internal static unsafe PSDataCollection<WarningRecord> WarningHandleTarget(cf* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (PSDataCollection<WarningRecord>)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe PSDataCollection<WarningRecord> WarningHandleValue(cf* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (PSDataCollection<WarningRecord>)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe PSDataCollection<VerboseRecord> VerboseHandleTarget(cg* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (PSDataCollection<VerboseRecord>)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe PSDataCollection<VerboseRecord> VerboseHandleValue(cg* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (PSDataCollection<VerboseRecord>)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe PSDataCollection<ProgressRecord> ProgressHandleTarget(ch* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (PSDataCollection<ProgressRecord>)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe PSDataCollection<ProgressRecord> ProgressHandleValue(ch* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (PSDataCollection<ProgressRecord>)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe PSDataCollection<InformationRecord> InformationHandleTarget(ci* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (PSDataCollection<InformationRecord>)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe PSDataCollection<InformationRecord> InformationHandleValue(ci* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (PSDataCollection<InformationRecord>)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe PSDataCollection<ErrorRecord> ErrorHandleTarget(cj* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (PSDataCollection<ErrorRecord>)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe PSDataCollection<ErrorRecord> ErrorHandleValue(cj* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (PSDataCollection<ErrorRecord>)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe PSDataCollection<DebugRecord> DebugHandleTarget(ck* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (PSDataCollection<DebugRecord>)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe PSDataCollection<DebugRecord> DebugHandleValue(ck* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (PSDataCollection<DebugRecord>)gCHandle.Target;
    }

    internal static unsafe void DestroyException(std.exception* A_0)
    {
    }

    internal static unsafe void ReleaseVariant(PSVariant* p_Instance)
    {
        if (p_Instance != null)
        {
            DestructVariant(p_Instance);
            delete((void*)p_Instance, 16u);
        }
    }

    /// <summary>
    /// A default visitor is built on the stack and passed to the variant destroyer. VisitDestroy
    /// accepts every logical index from 0 to 9 and aborts outside that range.
    /// </summary>
    internal static unsafe void DestructVariant(PSVariant* a)
    {
        boost.detail.variant.destroyer visitor = default(boost.detail.variant.destroyer);
        DestroyVariantContent((boost.bd*)a, &visitor);
    }

    /// <summary>
    /// The discriminator is mapped the same way as in DestroyVariantContent. The storage pointer at
    /// offset 8 is then handed on together with the default tag values that the visit method
    /// expects.
    /// </summary>
    internal static unsafe IDateTimeOffset** GetDateTimeOffset(boost.bd* a, boost.detail.variant.cz* visitor)
    {
        int which = *(int*)a;
        int num;
        if (which < 0)
        {
            num = -1 - which;
        }
        else
        {
            num = which;
        }
        boost.bd.has_fallback_type_ value = default(boost.bd.has_fallback_type_);
        boost.mpl.bc value2 = default(boost.mpl.bc);
        return VisitGetDateTimeOffset(which, num, visitor, (void*)((nint)a + 8), value2, value, null, null);
    }

    internal static unsafe StringCollection* GetStringCollection(boost.bd* a, boost.detail.variant.cy* visitor)
    {
        int which = *(int*)a;
        int num;
        if (which < 0)
        {
            num = -1 - which;
        }
        else
        {
            num = which;
        }
        boost.bd.has_fallback_type_ value = default(boost.bd.has_fallback_type_);
        boost.mpl.bc value2 = default(boost.mpl.bc);
        return VisitGetStringCollection(which, num, visitor, (void*)((nint)a + 8), value2, value, null, null);
    }

    internal static unsafe DateTimeCollection* GetDateTimeCollection(boost.bd* a, boost.detail.variant.cx* visitor)
    {
        int which = *(int*)a;
        int num;
        if (which < 0)
        {
            num = -1 - which;
        }
        else
        {
            num = which;
        }
        boost.bd.has_fallback_type_ value = default(boost.bd.has_fallback_type_);
        boost.mpl.bc value2 = default(boost.mpl.bc);
        return VisitGetDateTimeCollection(which, num, visitor, (void*)((nint)a + 8), value2, value, null, null);
    }

    internal static unsafe BoolCollection* GetBoolCollection(boost.bd* a, boost.detail.variant.cw* visitor)
    {
        int which = *(int*)a;
        int num;
        if (which < 0)
        {
            num = -1 - which;
        }
        else
        {
            num = which;
        }
        boost.bd.has_fallback_type_ value = default(boost.bd.has_fallback_type_);
        boost.mpl.bc value2 = default(boost.mpl.bc);
        return VisitGetBoolCollection(which, num, visitor, (void*)((nint)a + 8), value2, value, null, null);
    }

    internal static unsafe IDateTimeOffset** VisitGetDateTimeOffset(int internal_which, int logical_which, boost.detail.variant.cz* visitor, void* storage, boost.mpl.bc __unnamed004, 
        boost.bd.has_fallback_type_ no_backup_flag, boost.mpl.bg* __unnamed006, boost.detail.variant.bh* __unnamed007)
    {
        // Logical index 1 is the only one that yields a pointer into the storage. The other valid
        // indices return null, so a caller can tell that the variant holds a different
        // alternative.
        if (logical_which == 1)
        {
            return (IDateTimeOffset**)storage;
        }
        if (logical_which >= 0 && logical_which <= 9)
        {
            return null;
        }
        UnreachableDateTimeOffset();
        return null;
    }

    internal static unsafe StringCollection* VisitGetStringCollection(int internal_which, int logical_which, boost.detail.variant.cy* visitor, void* storage, 
        boost.mpl.bc __unnamed004, boost.bd.has_fallback_type_ no_backup_flag, boost.mpl.bg* __unnamed006, boost.detail.variant.bh* __unnamed007)
    {
        // Index 5 is mapped to the string collection. The indices for the other collection kinds
        // are 6 for DateTimeCollection and 7 for BoolCollection.
        if (logical_which == 5)
        {
            return (StringCollection*)storage;
        }
        if (logical_which >= 0 && logical_which <= 9)
        {
            return null;
        }
        UnreachableStringCollection();
        return null;
    }

    internal static unsafe DateTimeCollection* VisitGetDateTimeCollection(int internal_which, int logical_which, boost.detail.variant.cx* visitor, void* storage, 
        boost.mpl.bc __unnamed004, boost.bd.has_fallback_type_ no_backup_flag, boost.mpl.bg* __unnamed006, boost.detail.variant.bh* __unnamed007)
    {
        if (logical_which == 6)
        {
            return (DateTimeCollection*)storage;
        }
        if (logical_which >= 0 && logical_which <= 9)
        {
            return null;
        }
        UnreachableDateTimeCollection();
        return null;
    }

    internal static unsafe BoolCollection* VisitGetBoolCollection(int internal_which, int logical_which, boost.detail.variant.cw* visitor, void* storage, 
        boost.mpl.bc __unnamed004, boost.bd.has_fallback_type_ no_backup_flag, boost.mpl.bg* __unnamed006, boost.detail.variant.bh* __unnamed007)
    {
        if (logical_which == 7)
        {
            return (BoolCollection*)storage;
        }
        if (logical_which >= 0 && logical_which <= 9)
        {
            return null;
        }
        UnreachableBoolCollection();
        return null;
    }

    internal static unsafe IDateTimeOffset** UnreachableDateTimeOffset()
    {
        CallAbort();
        return null;
    }

    internal static unsafe StringCollection* UnreachableStringCollection()
    {
        CallAbort();
        return null;
    }

    internal static unsafe DateTimeCollection* UnreachableDateTimeCollection()
    {
        CallAbort();
        return null;
    }

    internal static unsafe BoolCollection* UnreachableBoolCollection()
    {
        CallAbort();
        return null;
    }

    /// <summary>
    /// Each of the four Reflection methods ignores its arguments and returns null or zero.
    /// </summary>
    internal static unsafe IDateTimeOffset* ReflectionGetDateTimeOffset(ReflectionPSPropertyReader* a, char* p_Name)
    {
        return null;
    }

    internal static unsafe char* ReflectionGetString(ReflectionPSPropertyReader* a, char* p_Name)
    {
        return null;
    }

    internal static unsafe long ReflectionGetLong(ReflectionPSPropertyReader* a, char* p_Name)
    {
        return 0L;
    }

    internal static unsafe ICollectionProperty* ReflectionGetCollection(ReflectionPSPropertyReader* a, char* p_Name)
    {
        return null;
    }

    [SecuritySafeCritical]
    internal static unsafe object ObjectHandleTarget(bu* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe object ObjectHandleValue(bu* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return gCHandle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe bu* SetObjectHandle(bu* a, object t)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = t;
        return a;
    }   

    /// <summary>
    /// This allocates a second, independent handle to the object that r references. The two handles
    /// can then be freed separately without affecting each other.
    /// </summary>
    [SpecialName]
    internal static unsafe bu* CopyObjectHandle(bu* a, bu* r)
    {
        IntPtr intPtr = new IntPtr(*(nint *)r);
        GCHandle target = (GCHandle)intPtr;
        IntPtr intPtr2 = (IntPtr)GCHandle.Alloc(target.Target);
        *(nint *)a = intPtr2;
        return a;
    }

    /// <summary>
    /// The reader's handle at offset 4 has to be allocated first, as PSObjectCollectionGetItem
    /// does, before a target can be assigned to it.
    /// </summary>
    internal static unsafe void SetPSObject(BasePSPropertyReader* a, object p_PSObject)
    {
        SetObjectHandle((bu*)((nint)a + 4), p_PSObject);
    }

    internal static unsafe PSObject GetPSObject(BasePSPropertyReader* a)
    {
        // The as cast returns null when the pinned target is not a PSObject.
        return ObjectHandleValue((bu*)((nint)a + 4)) as PSObject;
    }

    /// <summary>
    /// A wide string is returned only when the wrapped base object is exactly a string. Every other
    /// type, including a missing PSObject, gives null.
    /// </summary>
    internal static unsafe char* GetStringValue(BasePSPropertyReader* a)
    {
        PSObject psobject = ObjectHandleValue((bu*)((nint)a + 4)) as PSObject;

        if (psobject != null)
        {
            object baseObject = psobject.BaseObject;
            Type type = baseObject.GetType();
            if (type == typeof(string))
            {
                return ToWideChar(baseObject.ToString());
            }
        }
        return null;
    }

    /// <summary>
    /// Checks run in a fixed order and compare exact runtime types. A short or a subclass therefore
    /// does not match and ends up as CWS_CompoundValue; for example, a boxed short with the value 5
    /// falls through every check.
    /// </summary>
    internal static BasePSPropertyReader.DataType GetDataType(object p_Obj)
    {
        if (null == p_Obj)
        {
            return BasePSPropertyReader.DataType.CWS_Null;
        }
        bool flag = p_Obj.GetType() == typeof(bool);
        BasePSPropertyReader.DataType result;
        if (flag)
        {
            result = BasePSPropertyReader.DataType.CWS_Bool;
        }
        else
        {
            bool flag2 = p_Obj.GetType() == typeof(int);
            if (flag2)
            {
                result = BasePSPropertyReader.DataType.CWS_Int;
            }
            else
            {
                bool flag3 = p_Obj.GetType() == typeof(long);
                if (flag3)
                {
                    result = BasePSPropertyReader.DataType.CWS_Long;
                }
                else
                {
                    bool flag4 = p_Obj.GetType() == typeof(string);
                    if (flag4)
                    {
                        result = BasePSPropertyReader.DataType.CWS_String;
                    }
                    else
                    {
                        bool flag5 = p_Obj.GetType() == typeof(DateTime);
                        if (flag5)
                        {
                            result = BasePSPropertyReader.DataType.CWS_DateTime;
                        }
                        else
                        {
                            bool flag6 = p_Obj.GetType() == typeof(DateTimeOffset);
                            if (flag6)
                            {
                                result = BasePSPropertyReader.DataType.CWS_DateTimeOffset;
                            }
                            else
                            {
                                // Byte arrays are detected by the type's Name, "Byte[]", and not
                                // by a typeof comparison.
                                bool flag7 = p_Obj.GetType().Name == "Byte[]";
                                if (flag7)
                                {
                                    result = BasePSPropertyReader.DataType.CWS_ByteArray;
                                }
                                else
                                {
                                    // A collection with this type name must derive from
                                    // CollectionBase, otherwise the cast throws
                                    // InvalidCastException. Only its first element decides the
                                    // result: string, DateTime or bool give the matching
                                    // collection kind, an empty collection counts as a string
                                    // collection, and any other first element falls through to
                                    // CWS_CompoundValue.
                                    bool flag8 = p_Obj.GetType().Name == "ADPropertyValueCollection";
                                    if (flag8)
                                    {
                                        IEnumerator enumerator = null;
                                        CollectionBase collectionBase = (CollectionBase)p_Obj;
                                        bool flag9 = null != collectionBase;
                                        if (flag9)
                                        {
                                            enumerator = collectionBase.GetEnumerator();
                                            bool flag10 = enumerator.MoveNext();
                                            if (flag10)
                                            {
                                                bool flag11 = enumerator.Current.GetType() == typeof(string);
                                                if (flag11)
                                                {
                                                    return BasePSPropertyReader.DataType.CWS_StringCollection;
                                                }
                                                bool flag12 = enumerator.Current.GetType() == typeof(DateTime);
                                                if (flag12)
                                                {
                                                    return BasePSPropertyReader.DataType.CWS_DateTimeCollection;
                                                }
                                                bool flag13 = enumerator.Current.GetType() == typeof(bool);
                                                if (flag13)
                                                {
                                                    return BasePSPropertyReader.DataType.CWS_BoolCollection;
                                                }
                                            }
                                            else
                                            {
                                                return BasePSPropertyReader.DataType.CWS_StringCollection;
                                            }
                                        }
                                    }
                                    result = BasePSPropertyReader.DataType.CWS_CompoundValue;
                                }
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// The filter acts only on an exception record whose first int equals the constant. For such a
    /// record it publishes the record and its context as the current exception and calls terminate;
    /// for every other record it returns 0 and does not handle it.
    /// </summary>
    [SecurityCritical]
    [SecurityPermission(SecurityAction.Assert, UnmanagedCode = true)]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe int TerminateFilter(_EXCEPTION_POINTERS* pExPtrs)
    {
        EHExceptionRecord* ptr = (EHExceptionRecord*)(*(nint *)pExPtrs);
        if (*(int *)ptr != -529697949)
        {
            return 0;
        }
        *__current_exception() = ptr;
        // The context pointer is read at offset 8 of the exception-pointers structure, directly
        // after the record pointer.
        nint num = *(nint *)((nint)pExPtrs + 8);
        *(nint *)__current_exception_context() = num;
        terminate();
        return 0;
    }

    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new d.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)        
    {
        throw new d.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new d.ModuleLoadException(errorMessage, innerException);
    }

    internal static void RegisterUnloadHandler(EventHandler handler)
    {
        d.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    [SecuritySafeCritical]
    internal static unsafe Guid ToGuid(_GUID* guid)
    {
        // This copies the 16-byte native GUID field by field: a 4-byte value, two 2-byte values
        // and eight single bytes, read in memory order.
        Guid result = new Guid((uint)(*(int *)guid), *(ushort *)((nint)guid + 4), *(ushort *)((nint)guid + 6), *(byte *)((nint)guid + 8), *(byte *)((nint)guid + 9), *(byte *)((nint)guid + 10), *(byte *)((nint)guid + 11), *(byte *)((nint)guid + 12), *(byte *)((nint)guid + 13), *(byte *)((nint)guid + 14), *(byte *)((nint)guid + 15));
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        uint reason = __scrt_native_dllmain_reason;
        // The method returns false when the stored reason is 0 or 1 and true for every other
        // value.
        if (reason == 0 || reason == 1)
        {
            return false;
        }
        return true;
    }

    [SecuritySafeCritical]
    internal static unsafe int KeepAliveCallback(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInitializationNeeded()
    {
        // The method returns true in two cases. The first is when vb() returns true and lq is
        // still false. The second is when vc() returns true, lx is false and the native startup
        // state equals 0.
        return ((vb() && !lq) || (vc() && !lx && (int)__scrt_current_native_startup_state == 0)) ? true : false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool QueryInitFlag()
    {
        return lo;
    }

    internal static void ResetEntered()
    {
        entered = 0;
    }

    internal static void ResetUninitialized()
    {
        uninitialized = 0;
    }

    internal static void ResetDomainFlag()
    {
        domainFlag = false;
    }

    internal static void ResetPerAppDomainProgress()
    {
        perAppDomainProgress = d.Progress.kBegin;
    }

    internal static void ResetPerProcessProgress()
    {
        perProcessProgress = d.Progress.kBegin;
    }

    internal static void ResetVtablesProgress()
    {
        vtablesProgress = d.Progress.kBegin;
    }

    internal static void ResetNativeProgress()
    {
        nativeProgress = d.Progress.kBegin;
    }

    [SecuritySafeCritical]
    internal static unsafe void InitializeDefaultAppDomainStep(d.LanguageSupport* a)
    {
        // Each initialisation step stores its own failure message first. If the step then throws,
        // InitializeLanguageSupport reports whichever message was set most recently.
        SetMessageHandle((dd*)a, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        vf();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void InitializeUninitializerStep(d.LanguageSupport* a)
    {
        SetMessageHandle((dd*)a, "The C++ module failed to load during registration for the unload events.\n");
        // This registers DomainUnload as the handler that ModuleUninitializer calls on unload.
        RegisterUnloadHandler(new EventHandler(DomainUnload));
    }

    [SecurityCritical]
    internal static void RunAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// The method runs the exit callback and clears lq. When lu is set, it also runs _cexit, puts
    /// the native startup state back to uninitialized and clears lu. Finally it clears lx and
    /// returns 0.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int ProcessExitCallback(void* cookie)
    {
        _exit_callback();
        lq = false;
        if (lu)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            lu = false;
        }
        lx = false;
        return 0;
    }    

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    [SecurityCritical]
    internal static void DomainUnload(object A_0, EventArgs A_1)
    {
        // The teardown runs only once entered is nonzero. The Interlocked.Exchange on
        // uninitialized allows only the first caller through, so repeated unload events do not
        // decrement lr a second time.
        if (entered != 0 && Interlocked.Exchange(ref uninitialized, 1) == 0)
        {
            // The decrement result is captured before the app exit callback runs. vw() is called
            // only by the caller whose decrement brings lr to zero.
            bool num = Interlocked.Decrement(ref lr) == 0;
            RunAppExitCallback();
            if (num)
            {
                vw();
            }
        }
    }

    /// <summary>
    /// This reverses the increment made in InitializeLanguageSupport. If the teardown itself
    /// throws, the new exception is wrapped together with the original load failure in a nested
    /// module-load exception.
    /// </summary>
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal static unsafe void Cleanup(d.LanguageSupport* a, Exception innerException)
    {
        try
        {
            bool flag = Interlocked.Decrement(ref lr) == 0;
            RunAppExitCallback();
            if (flag)
            {
                vw();
            }
        }
        catch (Exception ex)
        {
            ThrowNestedModuleLoadException(innerException, ex);
        }
    }

    [SecurityCritical]
    internal static unsafe d.LanguageSupport* ConstructLanguageSupport(d.LanguageSupport* a)
    {
        AllocMessageHandle((dd*)a);
        return a;
    }

    [SecurityCritical]
    internal static unsafe void DestructLanguageSupport(d.LanguageSupport* a)
    {
        FreeMessageHandle((dd*)a);
    }

    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal static unsafe void InitializeLanguageSupport(d.LanguageSupport* a)
    {
        // The flag records whether lr has been incremented. Cleanup runs only in that case, so the
        // counter stays balanced when an earlier step fails.
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetMessageHandle((dd*)a, "The C++ module failed to load.\n");
            // The increment and the flag update sit in a finally block of an empty try inside a
            // constrained region. This keeps the two steps together, so the increment cannot
            // happen without the flag also being set.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref lr);
                flag = true;
            }
            vt(a);
        }
        catch (Exception ex)
        {
            if (flag)
            {
                Cleanup(a, ex);
            }
            // The message passed on is whatever string the handle holds when the exception
            // arrives. That is the generic load message unless a later step replaced it.
            ThrowModuleLoadException(MessageHandleTarget((dd*)a), ex);
        }
    }

    [SecuritySafeCritical]
    internal static unsafe string MessageHandleTarget(dd* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (string)gCHandle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe dd* SetMessageHandle(dd* a, string t)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = t;
        return a;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeMessageHandle(dd* a)
    {
        IntPtr intPtr = new IntPtr(*(nint *)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(int *)a = 0;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe dd* AllocMessageHandle(dd* a)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(nint *)a = intPtr;
        return a;
    }
    
    /// <summary>
    /// The method converts the raw lockHandle pointer back into a GCHandle and returns it boxed as
    /// a ValueType. It returns null when no handle is stored.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ValueType GetLockHandle()
    {
        if (lockHandle != null)
        {
            IntPtr value = new IntPtr(lockHandle);
            return (ValueType)GCHandle.FromIntPtr(value);
        }
        return null;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void SetLockObject(object value)
    {
        lockHandle = null;
        StoreLockObject(value);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLockValid()
    {
        return null != GetLockObject();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void AddLockRef()
    {
        // The first reference creates the lock object and resets the count, so it leaves
        // lockRefCount at 1. For example, three AddLockRef calls followed by three RemoveLockRef
        // calls bring the count back to 0, and the last call releases the object.
        if (!IsLockValid())
        {
            SetLockObject(new object());
            lockRefCount = 0;
        }
        lockRefCount++;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void RemoveLockRef()
    {
        lockRefCount--;
        if (lockRefCount == 0)
        {
            FreeLockObject();
        }
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void EnterLock()
    {
        Monitor.Enter(GetLockObject());
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ExitLock()
    {
        Monitor.Exit(GetLockObject());
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterLock()
    {
        // The method enters the monitor only when a lock object exists, so a missing lock returns
        // false instead of passing null to Monitor.Enter.
        bool result = false;
        if (IsLockValid())
        {
            EnterLock();
            result = true;
        }
        return result;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitLock()
    {
        bool result = false;
        if (IsLockValid())
        {
            ExitLock();
            result = true;
        }
        return result;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool InitializeLock()
    {
        AddLockRef();
        return IsLockValid();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ReleaseLock()
    {
        RemoveLockRef();
    }

    /// <summary>
    /// The method appends func to an exit list stored as encoded begin and end pointers, growing
    /// the list's HGlobal block when it is full. It returns 0 when the entry was stored. It returns
    /// -1 when func is null, the lock is not available, or memory could not be obtained.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
    {
        bool flag = true;
        delegate*<void> registered = null;
        if (func == null)
        {
            return -1;
        }
        if (TryEnterLock() == flag)
        {
            try
            {
                try
                {
                    delegate*<void>* ptr = (delegate*<void>*)DecodePointer(*__ponexitbegin_e);
                    delegate*<void>* ptr2 = (delegate*<void>*)DecodePointer(*__ponexitend_e);
                    // This is the byte distance between the start and the end of the list, which
                    // the capacity check below compares in four-byte units.
                    int num2 = (int)((nint)ptr2 - (nint)ptr);
                    // The block grows when the capacity minus one is less than the used byte count
                    // divided by four.
                    if (*__pexit_list_size - 1 < (uint)num2 >> 2)
                    {
                        try
                        {
                            // The block grows by its current byte size, capped at 2048 bytes, and
                            // the capacity count grows by its own value, capped at 512. For
                            // example, a capacity of 32 is 128 bytes, so the block becomes 256
                            // bytes and the capacity becomes 64.
                            uint num3 = *__pexit_list_size * 4;
                            uint num4;
                            if (num3 < 2048u)
                            {
                                num4 = num3;
                            }
                            else
                            {
                                num4 = 2048u;
                            }
                            IntPtr cb = new IntPtr((int)(num3 + num4));
                            IntPtr hglobal = new IntPtr((void*)ptr);
                            IntPtr intPtr = Marshal.ReAllocHGlobal(hglobal, cb);
                            // After ReAllocHGlobal the block can move. The end pointer is rebuilt
                            // from the new base plus the saved byte offset.
                            ptr2 = (delegate*<void>*)((nint)intPtr.ToPointer() + num2);
                            ptr = (delegate*<void>*)intPtr.ToPointer();
                            uint num5 = *__pexit_list_size;
                            uint num6;
                            if (512u < num5)
                            {
                                num6 = 512u;
                            }
                            else
                            {
                                num6 = num5;
                            }
                            *__pexit_list_size = num5 + num6;
                        }
                        catch (OutOfMemoryException)
                        {
                            // When the larger growth fails, the method retries with only 16 extra
                            // bytes and raises the capacity by 4. It rebases the end pointer the
                            // same way as the main path.
                            IntPtr cb2 = new IntPtr((int)(*__pexit_list_size * 4 + 16));
                            IntPtr hglobal2 = new IntPtr((void*)ptr);
                            IntPtr intPtr4 = Marshal.ReAllocHGlobal(hglobal2, cb2);
                            ptr2 = (delegate*<void>*)((nint)intPtr4.ToPointer() - (nint)ptr + (nint)ptr2);
                            ptr = (delegate*<void>*)intPtr4.ToPointer();
                            *__pexit_list_size = *__pexit_list_size + 4;
                        }
                    }
                    *ptr2 = func;
                    // The end pointer moves forward by 8 bytes, one function pointer, past the new
                    // entry. Both pointers are then encoded again before they are stored.
                    ptr2 = (delegate*<void>*)((nint)ptr2 + 8);
                    registered = func;
                    *__ponexitbegin_e = (delegate*<void>*)EncodePointer((void*)ptr);
                    *__ponexitend_e = (delegate*<void>*)EncodePointer((void*)ptr2);
                }
                catch (OutOfMemoryException)
                {
                }
            }
            finally
            {
                // The lock is released in the finally block whether or not the append worked. The
                // return value then depends only on whether func was recorded.
                TryExitLock();
            }
            if (registered != null)
            {
                return 0;
            }
        }
        return -1;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_m()
    {
        bool flag = true;
        int result = 0;
        if (InitializeLock() == flag)
        {
            // A new list starts as a 128-byte block with begin and end equal, which means it is
            // empty, and with a capacity of 32. This method returns 1 only when the lock could be
            // initialised and 0 otherwise.
            IntPtr hglobal = Marshal.AllocHGlobal(128);
            __onexitbegin_m = (delegate*<void>*)EncodePointer(hglobal.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size_m = 32u;
            result = 1;
        }
        return result;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_app_domain()
    {
        bool flag = true;
        // Unlike _initatexit_m, this method returns 1 even when the lock could not be initialised.
        // In that case the list fields stay unchanged.
        if (InitializeLock() == flag)
        {
            IntPtr hglobal = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(hglobal.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(d.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// The incoming pointer value is treated as a metadata method token in this module. The token
    /// is resolved to a RuntimeMethodHandle, and that method's native entry point is returned.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
        ModuleHandle moduleHandle = GetThisModuleHandle();
        RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(void*)methodToken);
        IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
