/*
 * Event payload for ItemSigned and ItemSignFaulted: the item, its SignError and a message, which
 * is empty on success.
 */
using SignHelper.Common.Interfaces;
using System;

namespace SignHelper.Common
{
    public class SignResultEventArgs : EventArgs
    {
        public ISignObject SignObject { get; set; }
        public SignError Error { get; set; }
        public string ErrorMessage { get; set; }
    }
}
