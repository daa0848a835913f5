// NativeTypes.cs: the native half's types that Module1 points at. Each object keeps its first field
// (4 bytes) and, at + 4, the GCHandle slot of its managed object.
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Empty structs used only as pointer types. Code that gets one casts it to the Impl struct a
/// Module1 call expects, as Program does with IPSStream before counting records.
/// </summary>
internal struct IPowerShell
{
}

internal struct IPSStream
{
    /// <summary>
    /// GetStream takes these values. Program enumerates them in this order, and its switches map
    /// each one to its stream struct, with Debug in the default arm. A member added here would
    /// therefore be read through the Debug functions.
    /// </summary>
    internal enum StreamType
    {
        Warning,
        Verbose,
        Progress,
        Information,
        Error,
        Debug
    }
}

internal struct IPSObjectCollection
{
}

internal struct IPSObjectPropertyReader
{
}

internal struct ICollectionProperty
{
}

internal struct IDateTimeOffset
{
}

/// <summary>
/// The Impl structs have no managed fields. Their fixed size of 12 keeps the handle slot that
/// callers reach by adding 4 to an object's address inside the object.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct PowerShellImpl
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct PSObjectCollectionImpl
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct CollectionPropertyImpl
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct BasePSPropertyReader
{
    /// <summary>
    /// GetDataType returns these values. The GetDataType test compares member names as text, so
    /// renaming a member fails that test. Program reads Bool, Int, Long, ByteArray and the three
    /// collection kinds with typed getters, and every other member as a string.
    /// </summary>
    internal enum DataType
    {
        CWS_Null,
        CWS_Bool,
        CWS_Int,
        CWS_Long,
        CWS_String,
        CWS_DateTime,
        CWS_DateTimeOffset,
        CWS_ByteArray,
        CWS_StringCollection,
        CWS_DateTimeCollection,
        CWS_BoolCollection,
        CWS_CompoundValue
    }
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct NativePSPropertyReader
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct ReflectionPSPropertyReader
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct WarningStreamImpl
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct VerboseStreamImpl
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct ProgressStreamImpl
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct InformationStreamImpl
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct ErrorStreamImpl
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct DebugStreamImpl
{
}

// which at 0, storage at 8
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct PSVariant
{
}

internal struct StringCollection
{
}

internal struct DateTimeCollection
{
}

internal struct BoolCollection
{
}

/// <summary>
/// Opaque 8-byte layouts with no fields; only their size is fixed here. Program and the tests cast
/// a session address plus 4 to bm* to call PowerShellHandleTarget.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct l
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct ae
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct bm
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct bt
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct bu
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct dd
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct cf
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct cg
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct ch
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct ci
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct cj
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct ck
{
}

internal struct __std_exception_data
{
}

internal struct _s__ThrowInfo
{
}

/// <summary>
/// Used only as a pointer type. The runtime test builds one as two pointer-sized slots, with the
/// first pointing at an exception code.
/// </summary>
internal struct _EXCEPTION_POINTERS
{
}

internal struct EHExceptionRecord
{
}

internal struct _GUID
{
}

internal enum __scrt_native_startup_state
{
    uninitialized
}

namespace d
{
    internal enum Progress
    {
        kBegin
    }

    internal struct LanguageSupport
    {
    }

    internal class ThisModule
    {
    }

    /// <summary>
    /// Message-carrying exceptions that add no state beyond the base Exception.
    /// </summary>
    internal class ModuleLoadException : Exception
    {
        internal ModuleLoadException(string message) : base(message)
        {
        }

        internal ModuleLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        internal ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
        }
    }

    internal class ModuleUninitializer
    {
        /// <summary>
        /// One shared instance is created when the class is first used. AddHandler subscribes to
        /// ProcessExit, so a handler runs when the process exits, not when it is added, and adding
        /// the same handler twice runs it twice.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        internal void AddHandler(EventHandler handler)
        {
            AppDomain.CurrentDomain.ProcessExit += handler;
        }
    }
}

namespace std
{
    internal struct m
    {
    }

    internal struct n
    {
        internal struct _Bxty
        {
        }
    }

    internal struct k
    {
    }

    internal struct o
    {
    }

    internal struct aw
    {
    }

    internal struct aj
    {
    }

    internal struct exception
    {
    }
}

namespace msclr.interop.details
{
    internal struct ba
    {
    }
}

namespace boost
{
    internal struct bf
    {
    }

    /// <summary>
    /// The variant getters take a boost.bd pointer. The variant test passes a PSVariant's own
    /// address, so the which field sits at its start.
    /// </summary>
    internal struct bd
    {
        internal struct has_fallback_type_
        {
        }
    }
}

namespace boost.detail.variant
{
    internal struct destroyer
    {
    }

    internal struct cw
    {
    }

    internal struct cx
    {
    }

    internal struct cy
    {
    }

    internal struct cz
    {
    }

    internal struct bh
    {
    }
}

namespace boost.mpl
{
    internal struct bc
    {
    }

    internal struct bg
    {
    }
}
