/*
 * Sign queues the inherited DoSign on a background task and returns at once, so results arrive
 * only through events.
 */
using CCypher;
using log4net;
using SignHelper.Common;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SignHelper.LanneZa
{
    public class SignLanneZa : SignLannezaBase
    {
        public override void Sign(IEnumerable<SignObjectLanneZa> objs, string pin)
        {
            Task.Factory.StartNew(() => DoSign(objs, pin));
        }
    }
}
