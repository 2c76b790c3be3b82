/*
 * Signing that needs a PIN: check a PIN, then sign one item or a batch with it.
 */
using System.Collections.Generic;

namespace SignHelper.Common.Interfaces
{
    public interface ISignPin<TSignObject> where TSignObject : ISignObject
    {
        SignError CheckPin(string sPin);
        void Sign(TSignObject obj, string pin);
        void Sign(IEnumerable<TSignObject> obj, string pin);
    }
}
