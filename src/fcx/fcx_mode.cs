/*
 * Choice between multi-file and single-file operation; multifile is 0 and so the default.
 */
using System;
using System.Runtime.InteropServices;


namespace fcx {

    [Guid("2C0B7C13-8753-4C96-AC9D-D3496625EFF1")]
    [TypeIdentifier("63120d1b-1fe5-421d-b587-12710198949a", "fcx.fcx_mode")]
    public enum fcx_mode
    {
        fcx_mode_multifile = 0,
        fcx_mode_singlefile = 1
    }
}
