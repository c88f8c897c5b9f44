namespace track.domain.Enums
{
    /// <summary>
    /// Where a movement came from (terminal, desktop, portal, app, the system itself, ...); decides the checks
    /// <c>CheckMovementToAdd</c> makes and whether a movement counts as manual, offline or mobile.
    /// </summary>
    public enum MovementSource
    {
        /// <summary>Sent by a time/access terminal.</summary>
        Device = 0,
        /// <summary>Inserted in the desktop application.</summary>
        PC = 1,
        /// <summary>Inserted in the employee portal.</summary>
        Portal = 2,
        /// <summary>Requested in the portal (waits for approval).</summary>
        PortalRequest = 3,
        /// <summary>Made in the mobile app.</summary>
        App = 4,
        /// <summary>Inserted by the system (automatic in/out).</summary>
        Automatic = 5,
        /// <summary>Automatic check-out at the end of the schedule.</summary>
        CheckOutAutomatically = 6,
        /// <summary>Generated from the schedule (automatic ins/outs).</summary>
        ScheduleMovement = 7,
        /// <summary>Generated for a day outside the schedule.</summary>
        OutSideSchedule = 8,
        /// <summary>Inserted by the system on behalf of a manual action.</summary>
        SystemManualInsertion = 9,
        /// <summary>Rejected movement kept for the record.</summary>
        RejectedMovement = 10,
        /// <summary>Automatic copy of a manual movement.</summary>
        AutomaticCopyManual = 11,
        /// <summary>Terminal event, manual, online.</summary>
        ManualEventManualOnline = 12,
        /// <summary>Terminal event, manual, offline.</summary>
        ManualEventManualOffline = 13,
        /// <summary>Terminal access, manual, online.</summary>
        ManualAccessManualOnline = 14,
        /// <summary>Terminal access, manual, offline.</summary>
        ManualAccessManualOffline = 15,
        /// <summary>Mobile, manual, online.</summary>
        ManualMobileOnline = 16,
        /// <summary>Mobile, manual, offline.</summary>
        ManualMobileOffline = 17,
        /// <summary>I24 terminal, offline.</summary>
        ManualI24Offline = 18,
        /// <summary>TCP/IP terminal, offline.</summary>
        ManualTcpIpOffline = 19,
        /// <summary>Wiegand reader, offline.</summary>
        ManualWiegandOffline = 20,
        /// <summary>RS485 terminal, offline.</summary>
        ManualRs485Offline = 21,
        /// <summary>Signal input, offline.</summary>
        ManualSignalOffline = 22,
        /// <summary>Terminal synchronisation, offline.</summary>
        ManualSyncOffline = 23,
        /// <summary>Mobile QR code, online.</summary>
        MobileQrOnline = 24,
        /// <summary>Mobile QR code, offline.</summary>
        MobileQrOffline = 25,
        /// <summary>Mobile smile, online.</summary>
        MobileSmileOnline = 26,
        /// <summary>Mobile smile, offline.</summary>
        MobileSmileOffline = 27,
        /// <summary>Mobile smile with face, online.</summary>
        MobileSmileFaceOnline = 28,
        /// <summary>Mobile smile with face, offline.</summary>
        MobileSmileFaceOffline = 29,
        /// <summary>Mobile face (new recognition), online.</summary>
        MobileNewFaceOnline = 30,
        /// <summary>Mobile face (new recognition), offline.</summary>
        MobileNewFaceOffline = 31,
        /// <summary>Mobile face (old recognition), online.</summary>
        MobileOldFaceOnline = 32,
        /// <summary>Mobile face (old recognition), offline.</summary>
        MobileOldFaceOffline = 33,
        /// <summary>Mobile QR code (new reader), online.</summary>
        MobileNewQrCodeOnline = 34,
        /// <summary>Mobile QR code (new reader), offline.</summary>
        MobileNewQrCodeOffline = 35,
        /// <summary>Mobile QR code (old reader), online.</summary>
        MobileOldQrCodeOnline = 36,
        /// <summary>Mobile QR code (old reader), offline.</summary>
        MobileOldQrCodeOffline = 37,
        /// <summary>Scheduled automatic mobile movement, QR code.</summary>
        AutomaticScheduledMobileQr = 38,
        /// <summary>Scheduled automatic mobile movement, smile.</summary>
        AutomaticScheduledMobileSmile = 39,
        /// <summary>Scheduled automatic mobile movement, smile with face.</summary>
        AutomaticScheduledMobileSmileFace = 40,
        /// <summary>Scheduled automatic mobile movement, face (new recognition).</summary>
        AutomaticScheduledMobileNewFace = 41,
        /// <summary>Scheduled automatic mobile movement, face (old recognition).</summary>
        AutomaticScheduledMobileOldFace = 42,
        /// <summary>Scheduled automatic mobile movement, QR code (new reader).</summary>
        AutomaticScheduledMobileNewQrCode = 43,
        /// <summary>Scheduled automatic mobile movement, QR code (old reader).</summary>
        AutomaticScheduledMobileOldQrCode = 44
    }
}
