/*
 * Validates and records one time-clock movement for an employee. CheckMovementToAdd resolves the
 * requesting user and the timestamp, then runs validation checks that can each reject the
 * movement. Unless the source is Automatic, it also adjusts the movement type for task work codes,
 * works out approval, and applies the employee's per-employee settings: zone, schedule and time
 * zone. It then calls AddMovementDto, which refuses a second movement for the same employee and
 * date and otherwise persists a new MovementDto. After a successful insert the caller re-checks
 * the day's movements, records approvals and alerts for manual sources, and can trigger a
 * recalculation.
 */
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.domain;
using track.domain.Entities;
using track.domain.Enums;
using track.infrastructure.logging;
using track.resources.Resources.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace track.application.Logic
{
    /// <summary>
    /// Core logic
    /// </summary>
    public partial class Core
    {
        #region Movements

        /// <summary>
        /// Add Movement
        /// </summary>
        public ResultDto<MovementDto> CheckMovementToAdd(Guid idEmployees, MovementSource movementSource, DateTime? date = null, Guid? movimentType = null, Guid? device = null, string photo = "", bool ignored = false, bool manuallyClassified = false, string justification = "", Guid? idUser = null, string workCode = "0", int aprovmentLevel = 1, Guid? idUserJust = null, string justificationObs = "", int insertType = 0, double latitude = 0, double longitude = 0, int automaticInOut = 0, bool approved = true, string infoString = "", Guid? idDoor = null, Guid? idMovimentsDirection = null, int doorID = -1, bool isTimeMoviment = true, bool isAccessMoviment = false, bool approvedBySuperior = true, int eventType = -1, string descriptionA = "", string descriptionB = "", string descriptionC = "", string descriptionD = "", string descriptionE = "", bool ignoreToBreakTime = false, string streetName = "", bool sentToEticadata = false, Guid? idZones = null, bool driveMovement = false, bool exported = false, Guid? idTaskManagement = null, Guid? idEmployeeWhoMadeRequest = null, bool automaticApproval = false, bool overrideApproved = false, string portalUrl = "", bool isTelework = false
        )
        {
            // The employee is looked up in the in-memory auxiliary tables, not the repository, so
            // an employee missing from that cache is reported as not found.
            var employee = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == idEmployees);
            if (employee == null)
            {
                return new ResultDto<MovementDto>
                {
                    Success = false,
                    ErrorType = ErrorType.EmployeeNotFound,
                    ErrorMessage = Resx.EmployeeNotFound
                };
            }

            // Falls back from the caller's user to the logged-in user, then to the application's
            // default user id, so idUser always has a value from here on.
            idUser ??= _logic.EmployeeDetails?.User?.IdUsers ?? track.domain.AppIdentifiers.idUsers;
            // When the caller names the requester, automaticApproval is kept exactly as passed;
            // otherwise both are taken from the user record or the logged-in employee.
            if (idEmployeeWhoMadeRequest == null)
            {
                if (_logic.EmployeeDetails == null || _logic.EmployeeDetails.Employee == null)
                {
                    // Without a logged-in employee context, the user record decides the requester
                    // and its automatic-approval flag, and a missing user ends the call.
                    var user = _logic.CrudService.Get<UserDto>(idUser.Value);
                    if (user != null)
                    {
                        idEmployeeWhoMadeRequest = user.IdEmployees;
                        automaticApproval = user.AutomaticApproval;
                    }
                    else
                    {
                        return new ResultDto<MovementDto>
                        {
                            Success = false,
                            ErrorType = ErrorType.UserNotFound,
                            ErrorMessage = Resx.UserNotFound
                        };
                    }
                }
                else
                {
                    idEmployeeWhoMadeRequest = _logic.EmployeeDetails?.Employee?.IdEmployees;
                    automaticApproval = _logic.EmployeeDetails.User.AutomaticApproval;
                }
            }

            // A supplied date is used as given; otherwise the current UTC time is converted into
            // the configured time zone id, which must be a zone the system recognises.
            var startTimestamp = date ?? System.TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, _logic.Parameters.ParametersDto.GmtTime);
            // An empty justification is replaced by a label for the source. Any source not listed
            // falls to the default mobile label, and "Portal" is a fixed, untranslated string.
            if (string.IsNullOrEmpty(justification))
            {
                switch (movementSource)
                {
                    case MovementSource.Device:
                        justification = Resx.Device;
                        break;
                    case MovementSource.Portal:
                        justification = "Portal";
                        break;
                    case MovementSource.PortalRequest:
                        justification = "Portal " + Resx.Request;
                        break;
                    case MovementSource.Automatic:
                        justification = Resx.AutomaticInsAndOuts;
                        break;
                    case MovementSource.CheckOutAutomatically:
                        justification = Resx.CheckOutAutomatically;
                        break;
                    default:
                        justification = Resx.Mobile;
                        break;
                }
            }

            #region Checks

            // Each check below returns at the first failure, so only one error is reported even if
            // several apply.
            if (CheckIfDayIsLocked(null, idEmployees, startTimestamp))
            {
                return new ResultDto<MovementDto>
                {
                    Success = false,
                    ErrorType = ErrorType.ValidatedDayItIsNotPossibleToMakeChanges,
                    ErrorMessage = Resx.ValidatedDayItIsNotPossibleToMakeChanges ?? ""
                };
            }

            // The enabled flag is only enforced when the global parameter asks for it; the same
            // pattern gates the identity, exam and A1 checks.
            if (_logic.Parameters.ParametersDto.ValidateEmployeeEnable && !employee.Enable)
            {
                return new ResultDto<MovementDto>
                {
                    Success = false,
                    ErrorType = ErrorType.EmployeeInactive,
                    ErrorMessage = Resx.TheEmployeeIsInactive
                };
            }

            if (_logic.Parameters.ParametersDto.ValidateEmployeeIdentityTicketDate && employee.IdentityTicketDateDecrypt < startTimestamp)
            {
                return new ResultDto<MovementDto>
                {
                    Success = false,
                    ErrorType = ErrorType.YourCitizenshipCardHasExpired,
                    ErrorMessage = Resx.YourCitizenshipCardHasExpired
                };
            }

            if (_logic.Parameters.ParametersDto.ValidateEmployeeAptitudeExams)
            {
                // The employee needs at least one exam whose window strictly contains the movement
                // time. For example, an exam dated at 09:00 does not cover a movement at exactly
                // 09:00. An empty or null list fails the check.
                var list = _logic.EmployeeRepository.GetAptitudeExamEmployeeListDto(new List<Guid> { idEmployees });
                bool exist = false;
                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        if (item.ExameDate < startTimestamp && startTimestamp < item.ExpirationDate)
                        {
                            exist = true;
                            break;
                        }
                    }
                }
                if (!exist)
                {
                    return new ResultDto<MovementDto>
                    {
                        Success = false,
                        ErrorType = ErrorType.YouDoNotHaveAValidFitnessRecord,
                        ErrorMessage = Resx.YouDoNotHaveAValidFitnessRecord
                    };
                }
            }

            // A null A1 value is treated the same as an expired one when this validation is on.
            if (_logic.Parameters.ParametersDto.ValidateEmployeeA1 && (employee.A1 is null || employee.A1 < startTimestamp))
            {
                return new ResultDto<MovementDto>
                {
                    Success = false,
                    ErrorType = ErrorType.TheExpirationDateForFieldA1IsInvalid,
                    ErrorMessage = Resx.TheExpirationDateForFieldA1IsInvalid
                };
            }

            ScheduleDto daySchedule = null;

            // Looks for any existing movement within TimeBetweenMovs minutes on either side. With
            // 2 minutes and a 10:00 timestamp the window is 09:58 to 10:02, and any hit rejects
            // the new movement. With 0 the window is the single instant.
            var alreadyExistMoviments = _logic.MovementRepository.GetList(new List<Guid> { idEmployees }, startTimestamp.AddMinutes(-_logic.Parameters.ParametersDto.TimeBetweenMovs), startTimestamp.AddMinutes(_logic.Parameters.ParametersDto.TimeBetweenMovs), true, false, 0, false);
            if (alreadyExistMoviments != null && alreadyExistMoviments.Count > 0)
            {
                AppLog.Log.Info((_logic.UseCloud ? _logic.ClientId + " " : "") + "already exists movements on parameter timebetweenmovs ");
                return new ResultDto<MovementDto>
                {
                    Success = false,
                    ErrorType = ErrorType.AlreadyHaveAMovementWithinTheGracePeriod,
                    ErrorMessage = Resx.AlreadyHaveAMovementWithinTheGracePeriod
                };
            }
            #endregion


            // Automatic movements skip type adjustment, approval, per-employee settings and
            // time-zone correction. Their type, approval and zone go through as passed, and a null
            // type is defaulted later in AddMovementDto.
            if (movementSource != MovementSource.Automatic)
            {
                #region BuildMoviment

                //sometimes system makes some movements with empty movimenttype
                movimentType ??= AppIdentifiers.idMovimentsTypeEntryWork;

                //task movement
                if (DomainLogicHelper.IsWorkCodeMovement(workCode))
                {
                    // A task work code turns the type into task start when the type counts as an
                    // entry, and into task stop otherwise.
                    movimentType = DomainLogicHelper.IsEntryMovement(movimentType.Value, true) ? AppIdentifiers.idMovimentsTypeTaskStart : AppIdentifiers.idMovimentsTypeTaskStop;
                    if (!idTaskManagement.HasValue)
                    {
                        // The task is resolved by its "code" column only when the caller did not
                        // pass one; an unknown code rejects the movement here, unlike in
                        // AddMovementDto.
                        var task = _logic.CrudService.GetByColumn<TaskManagementDto>(workCode, "code").FirstOrDefault<TaskManagementDto>();
                        if (task == null)
                        {
                            AppLog.Log.Info((_logic.UseCloud ? _logic.ClientId + " " : "") + "Task not found, workcode: " + workCode);
                            return new ResultDto<MovementDto>
                            {
                                Success = false,
                                ErrorType = ErrorType.TaskNotFound,
                                ErrorMessage = Resx.TaskNotFound
                            };
                        }
                        idTaskManagement = task.IdTaskManagement;
                    }
                }
                else
                {
                    // For non-task codes, task start and stop are mapped back to ordinary work
                    // entry and exit, so task types never reach storage without a task code.
                    if (movimentType == AppIdentifiers.idMovimentsTypeTaskStart)
                    {
                        movimentType = AppIdentifiers.idMovimentsTypeEntryWork;
                    }
                    else if (movimentType == AppIdentifiers.idMovimentsTypeTaskStop)
                    {
                        movimentType = AppIdentifiers.idMovimentsTypeExitWork;
                    }
                }

                #endregion

                #region Parameters
                //not an automatic approval
                if (!overrideApproved && DomainLogicHelper.IsManualMovement(movementSource))
                {
                    // Manual sources get their approval from the approval rules for the requester
                    // and target employee; overrideApproved keeps the caller's value instead.
                    approved = CheckApprovedOrNot("moviments", Guid.Empty, idEmployeeWhoMadeRequest.Value, idEmployees, automaticApproval, true, true, null);
                }

                // Mobile task movements are forced to unapproved when the parameter requires it,
                // regardless of the result above.
                if (_logic.Parameters.ParametersDto.NeedMobileTaskManagementMovementsApproval && DomainLogicHelper.IsMobileMovement(movementSource) && DomainLogicHelper.IsWorkCodeMovement(workCode))
                {
                    approved = false;
                }

                // When no per-employee settings are returned, every check in this block is
                // skipped: portal, mobile, zone, schedule, offline and time zone.
                EmployeeParameterSettings employeeParamSettings = GetEmployeeParametersDto(employee);
                if (employeeParamSettings != null)
                {
                    if (!employeeParamSettings.AllowPortalMovement && movementSource == MovementSource.Portal)
                    {
                        return new ResultDto<MovementDto>
                        {
                            Success = false,
                            ErrorType = ErrorType.ThisMovementSourceIsNotAllowed,
                            ErrorMessage = Resx.NotAllowPortalMovement
                        };
                    }
                    if (!employeeParamSettings.AllowMobileMovement && DomainLogicHelper.IsMobileMovement(movementSource))
                    {
                        return new ResultDto<MovementDto>
                        {
                            Success = false,
                            ErrorType = ErrorType.MobileMovementNotAllowed,
                            ErrorMessage = Resx.NotAllowMobileMovement
                        };
                    }

                    // Coordinates are turned into strings with any comma replaced by a dot, so
                    // 38,7 becomes "38.7" in comma-decimal cultures. The employee is passed only
                    // when zone presence is required; otherwise null is passed.
                    var zone = GetZoneDtoByCoordinates(employeeParamSettings.NeedToBeInZoneForMovimentsBeAccepted ? employee : null, latitude.ToString().Replace(",", "."), longitude.ToString().Replace(",", "."), true);
                    if (zone.Success && zone.Data != null)
                    {
                        // A zone found from the coordinates overwrites any idZones passed by the
                        // caller.
                        idZones = zone.Data.IdZones;
                    }
                    // A caller-supplied idZones also satisfies this requirement when the lookup
                    // finds nothing. Only the NeedToBePresentInZone error keeps its own message;
                    // any other lookup failure is logged and reported as not assigned to a zone.
                    if (employeeParamSettings.NeedToBeInZoneForMovimentsBeAccepted && idZones == null)
                    {
                        if (zone.ErrorType == ErrorType.NeedToBePresentInZone)
                        {
                            return new ResultDto<MovementDto>
                            {
                                Success = false,
                                ErrorType = ErrorType.NeedToBePresentInZone,
                                ErrorMessage = Resx.ItIsNotPermittedToMoveInThisAreaAtThisTime
                            };
                        }
                        AppLog.Log.Info((_logic.UseCloud ? _logic.ClientId + " " : "") + "Error getting zone: " + zone.ErrorMessage);
                        return new ResultDto<MovementDto>
                        {
                            Success = false,
                            ErrorType = ErrorType.EmployeeNotAssignedToZone,
                            ErrorMessage = Resx.NeedToBeInZoneForMovimentsBeAccepted
                        };
                    }

                    if (employeeParamSettings.NeedToBeInZoneForMovimentsBeAccepted && DomainLogicHelper.IsWorkCodeMovement(workCode) && idZones != null)
                    {
                        bool exist = false;
                        // With zone presence required, a task movement is accepted only if a
                        // zone-task link for this zone has the same task id resolved above; no
                        // links means rejection.
                        var zones = _logic.CrudService.GetByColumn<ZoneTaskManagementDto>(idZones.Value, "idZones").ToList();
                        foreach (var zoneTask in zones)
                        {
                            if (zoneTask.IdTaskManagement == idTaskManagement)
                            {
                                exist = true;
                                break;
                            }
                        }
                        if (!exist)
                        {
                            return new ResultDto<MovementDto>
                            {
                                Success = false,
                                ErrorType = ErrorType.TaskNotAllowed,
                                ErrorMessage = Resx.TaskNotInZone
                            };
                        }
                    }

                    //outside schedule
                    if (employeeParamSettings.RequiredApprovalMovementsOutsideSchedule & approved)
                    {
                        // Only already-approved movements are tested against the schedule, and the
                        // schedule fetched here is reused after the insert.
                        daySchedule = GetScheduleFromMovementDate(idEmployees, startTimestamp);
                        if (daySchedule != null && daySchedule.EmployeeHasSchedule)
                        {
                            // Outside the day's span from first entry to last exit the movement
                            // becomes unapproved.
                            if (startTimestamp < daySchedule.StartEntryHourDate || startTimestamp > daySchedule.StopExitHourDate)
                            {
                                approved = false;
                            }
                            else
                            {
                                bool isInside = false;
                                // Inside the span, each break the time falls outside clears
                                // approval, but landing inside any break restores it. For example,
                                // with two breaks and a time inside the first, the second sets
                                // false and the final step sets it back to true. With no breaks,
                                // approval is untouched.
                                foreach (var item in daySchedule.BreaksList)
                                {
                                    if (startTimestamp < item.StartEntryHourDate || startTimestamp > item.StopExitHourDate)
                                    {
                                        approved = false;
                                    }
                                    else
                                    {
                                        isInside = true;
                                    }
                                }
                                if (isInside && !approved)
                                {
                                    approved = true;
                                }
                            }
                        }
                    }

                    // Offline sources are rejected unless the employee's settings allow them.
                    if (DomainLogicHelper.IsOfflineMovement(movementSource) && !employeeParamSettings.AllowOfflineMovements)
                    {
                        return new ResultDto<MovementDto>
                        {
                            Success = false,
                            ErrorType = ErrorType.CanNotMakeOfflineMarking,
                            ErrorMessage = Resx.CanNotMakeOfflineMarking
                        };
                    }

                    #region Gmt
                    if (movementSource != MovementSource.Device)
                    {
                        // For sources other than Device that are not offline, not manual, and not
                        // under UseLocalTime, the timestamp is replaced by the current time. It
                        // uses the employee's zone, or server local time when that zone is empty.
                        // The lock, validity and grace-period checks above used the earlier
                        // timestamp.
                        if (!_logic.Parameters.ParametersDto.UseLocalTime && !DomainLogicHelper.IsOfflineMovement(movementSource) && !DomainLogicHelper.IsManualMovement(movementSource))
                        {
                            startTimestamp = string.IsNullOrEmpty(employeeParamSettings.GmtTime) ? DateTime.Now : System.TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, employeeParamSettings.GmtTime);
                        }
                    }
                    #endregion
                }
                #endregion
            }

            // Passes the adjusted type, approval, zone, task and timestamp; the duplicate check by
            // exact date happens inside.
            var result = AddMovementDto(startTimestamp, idEmployees, movementSource, movimentType, device, photo, ignored, manuallyClassified, justification, idUser, workCode, aprovmentLevel, idUserJust, justificationObs, insertType, latitude, longitude, automaticInOut, approved, infoString, idDoor, idMovimentsDirection, doorID, isTimeMoviment, isAccessMoviment, approvedBySuperior, eventType, descriptionA, descriptionB, descriptionC, descriptionD, descriptionE, ignoreToBreakTime, streetName, sentToEticadata, idZones, driveMovement, exported, idTaskManagement, isTelework);

            if (result.Success)
            {
                // Reuses the schedule fetched during the outside-schedule check when there was
                // one.
                if (daySchedule == null)
                {
                    daySchedule = GetScheduleFromMovementDate(idEmployees, startTimestamp);
                }
                // Re-evaluates all of the day's movements, now including the new one, within the
                // schedule's start and end of day.
                CheckMovementsParametersDto(_logic.MovementRepository.GetList(new List<Guid> { idEmployees }, daySchedule.StartOfDay, daySchedule.EndOfDay, true, false, 1, false), result.Data, daySchedule);

                #region MovementStatus

                if (DomainLogicHelper.IsManualMovement(movementSource))
                {
                    // The approver recorded is the logged-in employee when present, otherwise the
                    // requester resolved at the top.
                    AddOrUpdateApprovals("moviments", result.Data.IdMoviments, _logic.EmployeeDetails?.Employee?.IdEmployees ?? idEmployeeWhoMadeRequest.Value, idEmployees, approved, false, null);

                    CheckTrackingRequests(result.Data.IdMoviments, "moviments", idEmployees, approved, false, _logic.EmployeeDetails?.Employee?.IdEmployees ?? idEmployeeWhoMadeRequest.Value);

                    // Unapproved manual movements raise two alert types. Each carries a link to
                    // the approval page with the employee id and the date formatted as yyyy-MM-dd.
                    if (!approved)
                    {
                        NeedToSendAlert(idEmployees, AppIdentifiers.idAlertsTypeEmployeesVacationsFaults, startTimestamp, "", "", "", "", "", result.Data.IdMoviments, "", "Employees/ApproveMoviments.aspx?idEmployee=" + idEmployees + "&date=" + startTimestamp.ToString("yyyy-MM-dd"), "", portalUrl, Resx.Movement, "", -1);

                        NeedToSendAlert(idEmployees, AppIdentifiers.idAlertsTypeMarkMoviments, startTimestamp, "", "", "", "", "", result.Data.IdMoviments, "", "Employees/ApproveMoviments.aspx?idEmployee=" + idEmployees + "&date=" + startTimestamp.ToString("yyyy-MM-dd"), "", portalUrl, Resx.Movement, "", -1);
                    }
                }
                #endregion
                if (_logic.Parameters.ParametersDto.AutomaticRecalcData)
                {
                    // Recalculation runs only for movements dated before today by server clock;
                    // today's data is left as is.
                    if (startTimestamp < DateTime.Now.Date)
                    {
                        RecalcData(idEmployees, startTimestamp, true);
                    }
                }
            }

            return result;
        }
        #endregion

        #region AddEditMovementCollection

        /// <summary>
        /// Add Movements with collection
        /// </summary>
        public ResultDto<MovementDto> AddMovementDto(DateTime date, Guid idEmployees, MovementSource movementSource, Guid? movimentType = null, Guid? device = null, string photo = "", bool ignored = false, bool manuallyClassified = false, string justification = "", Guid? idUser = null, string workCode = "0", int aprovmentLevel = 1, Guid? idUserJust = null, string justificationObs = "", int insertType = 0, double latitude = 0, double longitude = 0, int automaticInOut = 0, bool approved = true, string infoString = "", Guid? idDoor = null, Guid? idMovimentsDirection = null, int doorID = -1, bool isTimeMoviment = true, bool isAccessMoviment = false, bool approvedBySuperior = true, int eventType = -1, string descriptionA = "", string descriptionB = "", string descriptionC = "", string descriptionD = "", string descriptionE = "", bool ignoreToBreakTime = false, string streetName = "", bool sentToEticadata = false, Guid? idZones = null, bool driveMovement = false, bool exported = false, Guid? idTaskManagement = null, bool isTelework = false
            )
        {
            // An existing movement for the same employee at this date blocks the insert and
            // returns DuplicateMovement at the end.
            var existingMoviment = _logic.MovementRepository.GetByEmployeeAndDate(idEmployees, date, false);
            if (existingMoviment == null)
            {
                // Blank work codes are normalised to "0" before the task lookup and before
                // storage.
                if (string.IsNullOrWhiteSpace(workCode))
                    workCode = "0";

                if (!idTaskManagement.HasValue)
                {
                    // The code is looked up as a task only when it is not an integer or is an
                    // integer above 10. For example, "7" and "-3" are skipped, while "15" and
                    // "A12" are looked up. A code with no match is stored with an empty task id
                    // rather than rejected.
                    if (!int.TryParse(workCode, out int eval) || eval > 10)
                    {
                        var task = _logic.CrudService.GetByColumn<TaskManagementDto>(workCode, "code").FirstOrDefault<TaskManagementDto>();
                        if (task != null)
                        {
                            idTaskManagement = task.IdTaskManagement;
                        }
                    }
                }

                // Null ids fall back to application defaults; Day, Month and Year are split from
                // date for storage alongside the full Date.
                var movement = new MovementDto()
                {
                    IdEmployee = idEmployees,
                    Day = date.Day,
                    Month = date.Month,
                    Year = date.Year,
                    Date = date,
                    MovimentType = movimentType ?? AppIdentifiers.idMovimentsTypeEntryWork,
                    Device = device ?? AppIdentifiers.idDevices,
                    Photo = photo,
                    Ignored = ignored,
                    ManualyClassified = manuallyClassified,
                    Justification = justification,
                    IdUser = idUser ?? AppIdentifiers.idUsers,
                    WorkCode = workCode,
                    AprovmentLevel = aprovmentLevel,
                    IdUserJust = idUserJust,
                    JustificationObs = justificationObs,
                    InsertType = insertType,
                    Latitude = latitude,
                    Longitude = longitude,
                    AutomaticInOut = automaticInOut,
                    Approved = approved,
                    InfoString = infoString,
                    IdDoor = idDoor ?? AppIdentifiers.idDoors,
                    IdMovimentsDirection = idMovimentsDirection ?? AppIdentifiers.idMovimentsDirectionEntryExit,
                    DoorID = doorID,
                    IsTimeMoviment = isTimeMoviment,
                    IsAccessMoviment = isAccessMoviment,
                    ApprovedBySuperior = approvedBySuperior,
                    EventType = eventType,
                    DescriptionA = descriptionA,
                    DescriptionB = descriptionB,
                    DescriptionC = descriptionC,
                    DescriptionD = descriptionD,
                    DescriptionE = descriptionE,
                    IgnoreToBreakTime = ignoreToBreakTime,
                    StreetName = streetName,
                    SentToEticadata = sentToEticadata,
                    IdZones = idZones,
                    DriveMovement = driveMovement,
                    Exported = exported,
                    IdTaskManagement = idTaskManagement ?? Guid.Empty,
                    MovementSource = movementSource,
                    IsTelework = isTelework
                };
                // A failed save returns ErrorSavingMovement; on success the same DTO instance that
                // was saved is returned to the caller.
                if (!_logic.CrudService.Add(movement))
                {
                    return new ResultDto<MovementDto>
                    {
                        Success = false,
                        ErrorType = ErrorType.ErrorSavingMovement,
                        ErrorMessage = Resx.ErrorSavingToDatabase
                    };
                }
                return new ResultDto<MovementDto> { Success = true, Data = movement };
            }
            return new ResultDto<MovementDto>
            {
                Success = false,
                ErrorType = ErrorType.DuplicateMovement,
                ErrorMessage = Resx.DoubleMovement
            };
        }
        #endregion
    }
}
