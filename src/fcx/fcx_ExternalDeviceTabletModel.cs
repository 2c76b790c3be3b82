/*
 * Tablet models for the fcx COM component. The type carries a COM Guid and a TypeIdentifier, so
 * the embedded copy is equivalent to the component's own type.
 */
using System;
using System.Runtime.InteropServices;


namespace fcx {

    [Guid("34D38AED-4635-4E75-8D1A-563B39505B95")]
    [TypeIdentifier("63120d1b-1fe5-421d-b587-12710198949a", "fcx.fcx_ExternalDeviceTabletModel")]
    public enum fcx_ExternalDeviceTabletModel
    {
        /// <summary>
        /// Unknown is 0, which is also the value an unset field of this type holds.
        /// </summary>
        fcx_ExternalDeviceTabletModel_Unknown = 0,
        fcx_ExternalDeviceTabletModel_WacomSTU300 = 1,
        fcx_ExternalDeviceTabletModel_WacomSTU500 = 2,
        fcx_ExternalDeviceTabletModel_WacomSTU520 = 3,
        fcx_ExternalDeviceTabletModel_WacomSTU430 = 4,
        fcx_ExternalDeviceTabletModel_WacomSTU530 = 5,
        fcx_ExternalDeviceTabletModel_WacomSTU540 = 6,
        fcx_ExternalDeviceTabletModel_XyzmoNT5010 = 7,
        fcx_ExternalDeviceTabletModel_ViewSonicPD0521 = 8,
        fcx_ExternalDeviceTabletModel_ViewSonicPD0524 = 9
    }
}
