namespace Velvetra.Device.Engine.Services
{
    /// <summary>
    /// One book of a shelf (GetShelfArgs.Books).
    /// </summary>
    public class Book
    {
    }
}
