/*
 * One document to sign: ID pairs it with the response, FilenameInput is sent, and the result goes
 * to FilenameOutput or Data.
 */
using SignHelper.Common.Interfaces;

namespace SignHelper.Siss
{
    public class SignObjectSiss: ISignObject
    {
        public string ID { get; set; }
        public string FilenameInput { get; set; }
        public string FilenameOutput { get; set; }
        public System.IO.Stream Data { get; set; }

        public string Appl { get; set; }
    }
}
