/*
 * Ink colours for the fcx component; Blue is 0, so an unset value means blue.
 */
using System;
using System.Runtime.InteropServices;


namespace fcx {

    [Guid("7B9336CB-B55B-4EA2-86FE-8AAFFDADEF40")]
    [TypeIdentifier("63120d1b-1fe5-421d-b587-12710198949a", "fcx.fcx_InkColor")]
    public enum fcx_InkColor
    {
        fcx_InkColor_Blue = 0,
        fcx_InkColor_Green = 1,
        fcx_InkColor_Red = 2
    }
}
