/*
 * Exercises Module1 through raw pointers: opening sessions, queuing scripts, commands, parameters
 * and statements, invoking, then reading output objects, typed properties, collections and
 * streams. It also checks the variant getters and the allocation and exception-filter helpers.
 * Tests that use a session keep the same order: CreatePowerShell, then the Add calls, then Invoke,
 * and only after that reads from the returned collection or from GetStream. Session and First
 * place the ADPropertyValueCollection.ps1 definitions in their own statement before the script
 * under test, so that script can build that class. Streams and variants are handed back through
 * ReleasePSStream and ReleaseVariant once read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management.Automation;
using System.Threading;
using Xunit;

public unsafe class Module1Tests
{
    // A session with the ADPropertyValueCollection stand-in loaded, and the script after it.
    private static PowerShellImpl* Session(string p_Script)
    {
        PowerShellImpl* result = (PowerShellImpl*)Module1.CreatePowerShell(false);
        Module1.AddScript(result, Module1.ToWideChar(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ADPropertyValueCollection.ps1"))));
        Module1.AddStatement(result);
        Module1.AddScript(result, Module1.ToWideChar(p_Script));
        return result;
    }

    private static NativePSPropertyReader* First(string p_Script)
    {
        // Returns only item 0 of the output, so the script under test must emit the object being
        // checked first.
        return (NativePSPropertyReader*)Module1.PSObjectCollectionGetItem((PSObjectCollectionImpl*)Module1.Invoke(Session(p_Script)), 0);
    }

    private static string Text(char* p_String)
    {
        // Keeps null as null, so tests can tell a missing string from an empty one: for example,
        // GetStringValue on an object gives null, while GetStringProperty on $null gives "".
        return p_String == null ? null : new string(p_String);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CreatePowerShell_OpensASessionThatRunsACommand(bool p_ExecutionPolicyUnrestricted)
    {
        PowerShellImpl* ps = (PowerShellImpl*)Module1.CreatePowerShell(p_ExecutionPolicyUnrestricted);
        Module1.AddCommand(ps, Module1.ToWideChar("Get-Location"));
        PSObjectCollectionImpl* output = (PSObjectCollectionImpl*)Module1.Invoke(ps);

        Assert.Equal(6, Module1.GetIPowerShellVersion());
        Assert.Equal(1, Module1.PSObjectCollectionGetCount(output));
        NativePSPropertyReader* location = (NativePSPropertyReader*)Module1.PSObjectCollectionGetItem(output, 0);
        // Get-Location yields one PathInfo, and its Path, read through GetStringProperty, must
        // equal this process's current directory for both flag values.
        Assert.Equal(Directory.GetCurrentDirectory(), Text(Module1.GetStringProperty(location, Module1.ToWideChar("Path"))));
    }

    [Fact]
    public void Invoke_RunsCommandsParametersArgumentsScriptsAndStatements()
    {
        PowerShellImpl* ps = (PowerShellImpl*)Module1.CreatePowerShell(false);
        // Trace: AddCommand after AddScript pipes 'x', 'x', 'y' into Select-Object -Unique, giving
        // x, y. Each AddStatement starts a new statement, which adds z from -InputObject and then
        // w from the positional argument. That makes four items, in the order x, y, z, w.
        Module1.AddScript(ps, Module1.ToWideChar("'x', 'x', 'y'"));
        Module1.AddCommand(ps, Module1.ToWideChar("Select-Object"));
        // AddParameter with only a name supplies a switch.
        Module1.AddParameter(ps, Module1.ToWideChar("Unique"));
        Module1.AddStatement(ps);
        Module1.AddCommand(ps, Module1.ToWideChar("Write-Output"));
        Module1.AddParameter(ps, Module1.ToWideChar("InputObject"), Module1.ToWideChar("z"));
        Module1.AddStatement(ps);
        Module1.AddCommand(ps, Module1.ToWideChar("Write-Output"));
        Module1.AddArgument(ps, Module1.ToWideChar("w"));
        PSObjectCollectionImpl* output = (PSObjectCollectionImpl*)Module1.Invoke(ps);

        Assert.Equal(4, Module1.PSObjectCollectionGetCount(output));
        string[] items = new string[4];
        for (int i = 0; i < 4; i++)
        {
            items[i] = Text(Module1.GetStringValue((BasePSPropertyReader*)Module1.PSObjectCollectionGetItem(output, i)));
        }
        Assert.Equal(new[] { "x", "y", "z", "w" }, items);
    }

    [Fact]
    public void Stop_EndsARunningPipelineFromAnotherThread()
    {
        PowerShellImpl* ps = (PowerShellImpl*)Module1.CreatePowerShell(false);
        Module1.AddScript(ps, Module1.ToWideChar("Start-Sleep -Seconds 60"));
        nint handle = (nint)ps;
        Thread stopper = new Thread(() =>
        {
            PowerShellImpl* running = (PowerShellImpl*)handle;
            // Polls the managed PowerShell's state through the handle slot until Invoke has
            // actually started, so Stop arrives while the pipeline runs rather than before.
            while (Module1.PowerShellHandleTarget((bm*)((nint)running + 4)).InvocationStateInfo.State != PSInvocationState.Running)
            {
                Thread.Sleep(10);
            }
            Module1.Stop(running);
        });
        stopper.Start();
        Stopwatch watch = Stopwatch.StartNew();

        // Blocks this thread in Start-Sleep until the stopper thread's Stop ends it.
        Module1.Invoke(ps);
        stopper.Join();

        // A 60-second sleep that finishes in under 20 seconds shows Stop cut it short. The state
        // check then requires Stopped rather than Completed or Failed.
        Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), watch.Elapsed.ToString());
        Assert.Equal(PSInvocationState.Stopped, Module1.PowerShellHandleTarget((bm*)((nint)ps + 4)).InvocationStateInfo.State);
    }

    [Fact]
    public void PropertyGetters_ReadAnOutputObjectByType()
    {
        PSObjectCollectionImpl* output = (PSObjectCollectionImpl*)Module1.Invoke(Session(
            "'plain'; [pscustomobject]@{ S = 'text'; B = [byte[]](1, 2, 255); T = $true; I = 42; L = 5000000000 }"));
        NativePSPropertyReader* plain = (NativePSPropertyReader*)Module1.PSObjectCollectionGetItem(output, 0);
        NativePSPropertyReader* item = (NativePSPropertyReader*)Module1.PSObjectCollectionGetItem(output, 1);

        Assert.Equal("plain", Text(Module1.GetStringValue((BasePSPropertyReader*)plain)));
        Assert.Null(Text(Module1.GetStringValue((BasePSPropertyReader*)item)));
        Assert.True(Module1.HasProperty(item, Module1.ToWideChar("S")));
        Assert.False(Module1.HasProperty(item, Module1.ToWideChar("Absent")));
        Assert.Equal("text", Text(Module1.GetStringProperty(item, Module1.ToWideChar("S"))));
        // Bytes 1, 2, 255 are 24 bits, which encode as exactly four Base64 characters, "AQL/",
        // with no padding.
        Assert.Equal("AQL/", Text(Module1.GetByteArrayProperty(item, Module1.ToWideChar("B"))));
        Assert.True(Module1.GetBoolProperty(item, Module1.ToWideChar("T")));
        Assert.Equal(42, Module1.GetIntProperty(item, Module1.ToWideChar("I")));
        // 5000000000 is above Int32.MaxValue (2147483647), so PowerShell holds it as a long, and
        // GetLongProperty must return it whole.
        Assert.Equal(5000000000L, Module1.GetLongProperty(item, Module1.ToWideChar("L")));
    }

    [Fact]
    public void CollectionProperty_ReadsCountAndJoinedValues()
    {
        NativePSPropertyReader* item = First("[pscustomobject]@{ M = [ADPropertyValueCollection]::new(@('a', 'b', 'c')) }");
        CollectionPropertyImpl* values = (CollectionPropertyImpl*)Module1.GetCollectionProperty(item, Module1.ToWideChar("M"));

        Assert.Equal(3, Module1.CollectionPropertyGetCount(values));
        // The caller chooses the separator, so three items give "a; b; c" with two separators.
        Assert.Equal("a; b; c", Text(Module1.CollectionPropertyJoin(values, Module1.ToWideChar("; "))));
    }

    [Fact]
    public void NullAndEmptyValues_ReadAsEmptyFalseZeroAndNoCollection()
    {
        NativePSPropertyReader* item = First("[pscustomobject]@{ N = $null; E = [ADPropertyValueCollection]::new(@()) }");
        char* name = Module1.ToWideChar("N");
        CollectionPropertyImpl* empty = (CollectionPropertyImpl*)Module1.GetCollectionProperty(item, Module1.ToWideChar("E"));

        Assert.Equal("", Text(Module1.GetStringProperty(item, name)));
        Assert.Equal("", Text(Module1.GetByteArrayProperty(item, name)));
        Assert.False(Module1.GetBoolProperty(item, name));
        Assert.Equal(0, Module1.GetIntProperty(item, name));
        Assert.Equal(0L, Module1.GetLongProperty(item, name));
        // Of these getters, only the collection getter signals $null, by returning a null pointer.
        // An empty collection instead gives a reader with count 0 and an empty join.
        Assert.True(Module1.GetCollectionProperty(item, name) == null);
        Assert.Equal(0, Module1.CollectionPropertyGetCount(empty));
        Assert.Equal("", Text(Module1.CollectionPropertyJoin(empty, Module1.ToWideChar(", "))));
    }

    [Fact]
    public void GetDataType_TellsEachValueType()
    {
        // Each property is named after the type expected of its value; a suffix after "__" tells cases apart.
        PSObject item = Module1.GetPSObject((BasePSPropertyReader*)First(@"[pscustomobject]@{
            CWS_Null = $null; CWS_Bool = $false; CWS_Int = 1; CWS_Long = 1L; CWS_String = 's'
            CWS_DateTime = [datetime]::Now; CWS_DateTimeOffset = [datetimeoffset]::Now; CWS_ByteArray = [byte[]]@()
            CWS_StringCollection = [ADPropertyValueCollection]::new(@('a'))
            CWS_StringCollection__Empty = [ADPropertyValueCollection]::new(@())
            CWS_DateTimeCollection = [ADPropertyValueCollection]::new(@([datetime]::Now))
            CWS_BoolCollection = [ADPropertyValueCollection]::new(@($true))
            CWS_CompoundValue = 1.5
            CWS_CompoundValue__Ints = [ADPropertyValueCollection]::new(@(1, 2)) }"));

        // Checking for exactly 14 CWS_ properties ensures the here-string kept every entry; a
        // missing entry would let the loop below pass with fewer checks.
        Assert.Equal(14, item.Properties.Match("CWS_*").Count);
        foreach (PSPropertyInfo property in item.Properties)
        {
            // Split drops the "__" suffix, so CWS_CompoundValue__Ints must read as
            // CWS_CompoundValue. Both 1.5 and the int collection land there, and an empty
            // collection counts as CWS_StringCollection.
            Assert.Equal(property.Name.Split("__")[0], Module1.GetDataType(property.Value).ToString());
        }
    }

    [Fact]
    public void GetStream_ReadsTheRecordsOfEachStream()
    {
        // -Verbose and -Debug force those records out, because with default preferences those
        // cmdlets write nothing. Write-Error is non-terminating, so Write-Debug still runs after
        // it.
        PowerShellImpl* ps = Session("Write-Warning 'w'; Write-Verbose 'v' -Verbose; Write-Progress -Activity 'p'; " +
            "Write-Information 'i'; Write-Error 'e'; Write-Debug 'd' -Debug");
        Module1.Invoke(ps);
        IPSStream* warning = Module1.GetStream(ps, IPSStream.StreamType.Warning);
        IPSStream* verbose = Module1.GetStream(ps, IPSStream.StreamType.Verbose);
        IPSStream* progress = Module1.GetStream(ps, IPSStream.StreamType.Progress);
        IPSStream* information = Module1.GetStream(ps, IPSStream.StreamType.Information);
        IPSStream* error = Module1.GetStream(ps, IPSStream.StreamType.Error);
        IPSStream* debug = Module1.GetStream(ps, IPSStream.StreamType.Debug);

        Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, new[] { Module1.WarningCount((WarningStreamImpl*)warning), Module1.VerboseCount((VerboseStreamImpl*)verbose),
            Module1.ProgressCount((ProgressStreamImpl*)progress), Module1.InformationCount((InformationStreamImpl*)information), Module1.ErrorCount((ErrorStreamImpl*)error), Module1.DebugCount((DebugStreamImpl*)debug) });
        Assert.Equal("w", Text(Module1.WarningAt((WarningStreamImpl*)warning, 0)));
        Assert.Equal("v", Text(Module1.VerboseAt((VerboseStreamImpl*)verbose, 0)));
        // Progress records come back as formatted text, so only the activity part is checked.
        Assert.Contains("act = p", Text(Module1.ProgressAt((ProgressStreamImpl*)progress, 0)));
        Assert.Equal("i", Text(Module1.InformationAt((InformationStreamImpl*)information, 0)));
        Assert.Equal("e", Text(Module1.ErrorAt((ErrorStreamImpl*)error, 0)));
        Assert.Equal("d", Text(Module1.DebugAt((DebugStreamImpl*)debug, 0)));
        foreach (nint stream in new[] { (nint)warning, (nint)verbose, (nint)progress, (nint)information, (nint)error, (nint)debug })
        {
            Module1.ReleasePSStream((IPSStream*)stream);
        }
    }

    [Fact]
    public void VariantGetters_GiveTheStorageOfTheirOwnTypeOnly()
    {
        // The 16 bytes match PSVariant's size. Only the which field at the start is written,
        // because the test compares returned addresses, not contents.
        PSVariant* variant = (PSVariant*)Module1.@new(16u);
        boost.bd* content = (boost.bd*)variant;
        void* storage = (void*)((nint)variant + 8);
        // For example, with which = 6 only GetDateTimeCollection returns the storage address at
        // offset 8, and the other three getters return 0. The DateTimeOffset getter accepts -2
        // exactly as it accepts 1.
        int[] which = { 1, 5, 6, 7, -2 };
        for (int i = 0; i < which.Length; i++)
        {
            *(int*)variant = which[i];
            Assert.Equal(which[i] == 1 || which[i] == -2 ? (nint)storage : 0, (nint)Module1.GetDateTimeOffset(content, null));
            Assert.Equal(which[i] == 5 ? (nint)storage : 0, (nint)Module1.GetStringCollection(content, null));
            Assert.Equal(which[i] == 6 ? (nint)storage : 0, (nint)Module1.GetDateTimeCollection(content, null));
            Assert.Equal(which[i] == 7 ? (nint)storage : 0, (nint)Module1.GetBoolCollection(content, null));
        }
        Module1.ReleaseVariant(variant);
    }

    [Fact]
    public void RuntimeSupport_ReadsAndStoresWholePointers()
    {
        // 2048 chars take the aligned path; the block's own address is kept just before the aligned one.
        char* chars = Module1.AllocateChars(null, 2048u);
        // The aligned pointer is a multiple of 32, and the original block address sits in the 8
        // bytes just before it. The gap is therefore 8 bytes plus up to 31 bytes of padding,
        // giving 8 to 39. Freeing must use that block, not chars.
        nuint block = *(nuint*)((byte*)chars - 8);
        Assert.Equal(0u, (nuint)chars % 32u);
        Assert.InRange((nuint)chars - block, 8u, 39u);
        Module1.delete((void*)block);

        // a record that is not a C++ exception is not the filter's: it answers 0
        int code = unchecked((int)0xC0000005);
        // Two pointer-sized slots laid out as an exception-pointers pair. Only the record slot is
        // set, and it points at a 4-byte code that does not belong to a C++ exception.
        nint* pointers = stackalloc nint[2];
        pointers[0] = (nint)(&code);
        Assert.Equal(0, Module1.TerminateFilter((_EXCEPTION_POINTERS*)pointers));
    }
}
