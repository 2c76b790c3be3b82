/*
 * ISignObject implementation that adds a CAdES or PAdES mode and an appearance giving position,
 * page and flags.
 */
using SignHelper.Common;
using SignHelper.Common.Interfaces;

namespace SignHelper.LanneZa
{
    public class SignObjectLanneZa : ISignObject
    {
        public string ID { get; set; }
        public string FilenameInput { get; set; }
        public string FilenameOutput { get; set; }
        public System.IO.Stream Data { get; set; }
        public SignMode Mode { get; set; }
        public SignAppareance Appareance { get; set; }
    }
}
