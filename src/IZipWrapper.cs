/// <summary>
/// An empty interface, so it asks implementers for no members.
/// </summary>
public interface IZipWrapper
{
}
