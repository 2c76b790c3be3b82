/*
 * Sign hands the objects to DoSign on a new task and returns without waiting for the result.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using SignHelper.Siss;

namespace SignHelper.NET4 {
    public class SignSiss : SignSissBase {
        public override void Sign( IEnumerable<SignObjectSiss> objs ) {
            Task.Factory.StartNew( () => DoSign( objs ) );
        }
    }
}
