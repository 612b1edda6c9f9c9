/// <summary>
/// An empty class: it has only a parameterless constructor and holds no data.
/// </summary>
class CEventArgs
{
    public CEventArgs()
    {

    }



}
