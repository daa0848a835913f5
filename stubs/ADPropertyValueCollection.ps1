# Stand-in for the Active Directory module's ADPropertyValueCollection, which can't be had here:
# a multi-valued property, a CollectionBase filled from the values given to its constructor.
class ADPropertyValueCollection : System.Collections.CollectionBase
{
    ADPropertyValueCollection([object[]]$p_Values)
    {
        foreach ($value in $p_Values)
        {
            [void]$this.InnerList.Add($value)
        }
    }
}
