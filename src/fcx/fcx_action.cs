/*
 * Actions for the fcx component: sign, sign with timestamp, countersign, or timestamp only; sign
 * is 0 and so the default.
 */
using System;
using System.Runtime.InteropServices;


namespace fcx {

    [Guid("38FFC826-C28A-4C34-A7AC-7C8ABE8CF8A0")]
    [TypeIdentifier("63120d1b-1fe5-421d-b587-12710198949a", "fcx.fcx_action")]
    public enum fcx_action
    {
        fcx_action_sign = 0,
        fcx_action_signandtimestamp = 1,
        fcx_action_countersign = 2,
        fcx_action_timestamp = 3
    }
}
