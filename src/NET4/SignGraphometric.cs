/*
 * Sign runs DoSign on a new task and returns at once, so any lazy enumeration of objs happens on
 * that task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SignHelper.Graphometric;

namespace SignHelper.NET4 {
    public class SignGraphometric : SignGraphometricBase {
        /// <summary>
        /// Both constructor arguments go to the base class unchanged.
        /// </summary>
        public SignGraphometric(bool FromTabletPC, int DeviceModel) : base(FromTabletPC, DeviceModel) { }

        public override void Sign( IEnumerable<SignObjectGraphometric> objs ) {
            Task.Factory.StartNew( () => DoSign( objs ) );
        }
    }
}
