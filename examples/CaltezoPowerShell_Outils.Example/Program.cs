// The library's caller: runs a PowerShell script in a session that Module1 opens, then prints each output
// object and every non-empty stream. Ctrl+C stops the running pipeline.
using System;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

/// <summary>
/// Runs one script from start to finish: it opens a session, queues the setup and user scripts,
/// invokes them, then prints the output objects and all six streams. Every Module1 call here takes
/// or returns raw pointers, so each cast must name the native type that call expects.
/// </summary>
internal static unsafe class Program
{
    private static void Main(string[] p_Args)
    {
        // With no argument, the default script yields a string, an object and one warning. Traced
        // through PrintObject, Name reads as CWS_String, Age as CWS_Int and Groups as
        // CWS_StringCollection, which prints as "2: admins, users". PrintStream later prints
        // "Warning: done".
        string script = p_Args.Length > 0 ? p_Args[0] : "'hello'; [pscustomobject]@{ Name = 'Ada'; Age = 36; Groups = [ADPropertyValueCollection]::new(@('admins', 'users')) }; Write-Warning 'done'";
        PowerShellImpl* ps = (PowerShellImpl*)Module1.CreatePowerShell(true);
        // The class-definition script goes in first, and AddStatement ends its statement. The user
        // script therefore runs as a separate statement in the same session and can construct
        // ADPropertyValueCollection. File.ReadAllText throws if the .ps1 file is not in the output
        // directory.
        Module1.AddScript(ps, Module1.ToWideChar(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ADPropertyValueCollection.ps1"))));
        Module1.AddStatement(ps);
        Module1.AddScript(ps, Module1.ToWideChar(script));
        nint handle = (nint)ps;
        Console.CancelKeyPress += (sender, e) =>
        {
            // Setting Cancel keeps the process from ending on Ctrl+C, so Main carries on past
            // Invoke and still prints whatever was produced.
            e.Cancel = true;
            Module1.Stop((PowerShellImpl*)handle);
        };
        PSObjectCollectionImpl* output = (PSObjectCollectionImpl*)Module1.Invoke(ps);
        // script properties (such as a file's UnixMode) run in the session's runspace
        Runspace.DefaultRunspace = Module1.PowerShellHandleTarget((bm*)(handle + 4)).Runspace;
        for (int i = 0; i < Module1.PSObjectCollectionGetCount(output); i++)
        {
            PrintObject((NativePSPropertyReader*)Module1.PSObjectCollectionGetItem(output, i));
        }
        // Enum.GetValues yields members in declared order, so streams print from Warning to Debug.
        // PrintStream releases each stream after reading it.
        foreach (IPSStream.StreamType type in Enum.GetValues<IPSStream.StreamType>())
        {
            PrintStream(Module1.GetStream(ps, type), type);
        }
    }

    private static void PrintObject(NativePSPropertyReader* p_Reader)
    {
        // GetStringValue gives text for a plain string output and null for an object with
        // properties, as the getter test shows. Strings therefore print bare, and objects print as
        // a "---" header followed by a property list.
        char* text = Module1.GetStringValue((BasePSPropertyReader*)p_Reader);
        if (text != null)
        {
            Console.WriteLine(new string(text));
            return;
        }
        Console.WriteLine("---");
        foreach (PSPropertyInfo property in Module1.GetPSObject((BasePSPropertyReader*)p_Reader).Properties)
        {
            char* name = Module1.ToWideChar(property.Name);
            BasePSPropertyReader.DataType type = Module1.GetDataType(property.Value);
            string value;
            switch (type)
            {
                case BasePSPropertyReader.DataType.CWS_Bool:
                    value = Module1.GetBoolProperty(p_Reader, name).ToString();
                    break;
                case BasePSPropertyReader.DataType.CWS_Int:
                    value = Module1.GetIntProperty(p_Reader, name).ToString();
                    break;
                case BasePSPropertyReader.DataType.CWS_Long:
                    value = Module1.GetLongProperty(p_Reader, name).ToString();
                    break;
                // Byte arrays come back as Base64 text; the getter test reads bytes 1, 2, 255 as
                // "AQL/".
                case BasePSPropertyReader.DataType.CWS_ByteArray:
                    value = new string(Module1.GetByteArrayProperty(p_Reader, name));
                    break;
                case BasePSPropertyReader.DataType.CWS_StringCollection:
                case BasePSPropertyReader.DataType.CWS_DateTimeCollection:
                case BasePSPropertyReader.DataType.CWS_BoolCollection:
                    CollectionPropertyImpl* values = (CollectionPropertyImpl*)Module1.GetCollectionProperty(p_Reader, name);
                    // An empty collection prints as "0: ", because its count is 0 and its join is
                    // empty.
                    value = Module1.CollectionPropertyGetCount(values) + ": " + new string(Module1.CollectionPropertyJoin(values, Module1.ToWideChar(", ")));
                    break;
                // Null, String, DateTime, DateTimeOffset and CompoundValue values all land here
                // and are read as text. A null value reads as an empty string.
                default:
                    value = new string(Module1.GetStringProperty(p_Reader, name));
                    break;
            }
            Console.WriteLine("  " + property.Name + " (" + type + ") = " + value);
        }
    }

    private static void PrintStream(IPSStream* p_Stream, IPSStream.StreamType p_Type)
    {
        // Each stream kind has its own count and item functions that take its own pointer type, so
        // the pointer is cast according to p_Type. The default arm serves Debug and any other
        // value.
        int count = p_Type switch
        {
            IPSStream.StreamType.Warning => Module1.WarningCount((WarningStreamImpl*)p_Stream),
            IPSStream.StreamType.Verbose => Module1.VerboseCount((VerboseStreamImpl*)p_Stream),
            IPSStream.StreamType.Progress => Module1.ProgressCount((ProgressStreamImpl*)p_Stream),
            IPSStream.StreamType.Information => Module1.InformationCount((InformationStreamImpl*)p_Stream),
            IPSStream.StreamType.Error => Module1.ErrorCount((ErrorStreamImpl*)p_Stream),
            _ => Module1.DebugCount((DebugStreamImpl*)p_Stream)
        };
        for (int i = 0; i < count; i++)
        {
            // This switch must pair each type with the same cast as the count switch above, or
            // records would be read through the wrong stream type.
            char* record = p_Type switch
            {
                IPSStream.StreamType.Warning => Module1.WarningAt((WarningStreamImpl*)p_Stream, i),
                IPSStream.StreamType.Verbose => Module1.VerboseAt((VerboseStreamImpl*)p_Stream, i),
                IPSStream.StreamType.Progress => Module1.ProgressAt((ProgressStreamImpl*)p_Stream, i),
                IPSStream.StreamType.Information => Module1.InformationAt((InformationStreamImpl*)p_Stream, i),
                IPSStream.StreamType.Error => Module1.ErrorAt((ErrorStreamImpl*)p_Stream, i),
                _ => Module1.DebugAt((DebugStreamImpl*)p_Stream, i)
            };
            Console.WriteLine(p_Type + ": " + new string(record));
        }
        // new string has already copied each record, so the stream can be freed once its loop
        // ends.
        Module1.ReleasePSStream(p_Stream);
    }
}
