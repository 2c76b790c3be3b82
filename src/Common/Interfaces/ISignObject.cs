/*
 * One item to sign: ID, input and output file names, and data stream.
 */
namespace SignHelper.Common.Interfaces
{
    public interface ISignObject
    {
        string ID { get; set; }
        string FilenameInput { get; set; }
        string FilenameOutput { get; set; }
        System.IO.Stream Data { get; set; }
    }
}
