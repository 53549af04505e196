/*
 * Get and set methods for an entry's _title and _filter fields, storing and returning values as
 * given, with no checks.
 */
#region FilterEntry class

internal sealed partial class FilterEntry
{
    public string GetTitle()
    {
        return _title;
    }

    public void SetTitle(string Title)
    {
        _title = Title;
    }

    public string GetFilter()
    {
        return _filter;
    }

    public void SetFilter(string Filter)
    {
        _filter = Filter;
    }
}
#endregion
