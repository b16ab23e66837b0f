namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// A slice holding one image file.
    /// </summary>
    public interface IImageBlobSlice : IBlobSlice
    {
    }
}
