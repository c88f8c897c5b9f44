/*
 * Defines the fixed set of device type ids that count as valid, built once from AppIdentifiers
 * constants into a HashSet so code can test membership with Contains in constant time.
 */
using System;
using System.Collections.Generic;
using track.domain;

namespace track.application.Dtos.Helpers;

public class ValidDeviceTypes
{
    /// <summary>
    /// The set keeps distinct values only: idDevicesTypeSupremaBioEntry appears twice, and its
    /// second Add is ignored rather than throwing. Readonly fixes only the reference, so an Add or
    /// Remove on the set changes it for every user of this static field.
    /// </summary>
    public static readonly HashSet<Guid> ValidTypes = new HashSet<Guid>
    {
        AppIdentifiers.idDevicesTypeZKRFID,
        AppIdentifiers.idDevicesTypeZKBio,
        AppIdentifiers.idDevicesTypeZKBioRFID,
        AppIdentifiers.idDevicesTypeZKiClock,
        AppIdentifiers.idDevicesTypeZKiClockWorkCode,
        AppIdentifiers.idDevicesTypeAnviz,
        AppIdentifiers.idDevicesTypeAnvizT50,
        AppIdentifiers.idDevicesTypeSupremaBioEntry,
        AppIdentifiers.idDevicesTypeSupremaBiolite,
        AppIdentifiers.idDevicesTypeSuprema2,
        AppIdentifiers.idDevicesTypeZKWorkCode,
        AppIdentifiers.idDevicesTypeT58,
        AppIdentifiers.idDevicesTypeZKiFace,
        AppIdentifiers.idDevicesTypeSupremaBioEntry,
        AppIdentifiers.idDevicesTypeSupremaXPass,
        AppIdentifiers.idDevicesTypeMobile,
        AppIdentifiers.idDevicesTypeSupremaBioEntryW,
        AppIdentifiers.idDevicesTypeSupremaXPassSlim,
        AppIdentifiers.idDevicesTypeSupremaBiostation,
        AppIdentifiers.idDevicesTypeSupremaBiostation2,
        AppIdentifiers.idDevicesTypeZKInbio,
        AppIdentifiers.idDevicesTypeZKC3,
        AppIdentifiers.idDevicesTypeZkUniversal,
        AppIdentifiers.idDevicesTypeSupremaFacestation,
        AppIdentifiers.idDevicesTypeT53,
        AppIdentifiers.idDevicesTypeSupremaXStation,
        AppIdentifiers.idDevicesTypeTA50,
        AppIdentifiers.idDevicesTypeSupremaDStation,
        AppIdentifiers.idDevicesTypeVirdi,
    };
}
