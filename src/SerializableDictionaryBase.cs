/// <summary>
/// Declares no members besides the nested abstract Storage type.
/// </summary>
public abstract class SerializableDictionaryBase
{
    public abstract class Storage
    {
    }
}
