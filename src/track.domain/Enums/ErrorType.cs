namespace track.domain.Enums
{
    /// <summary>
    /// Why an operation failed (<c>ResultDto.ErrorType</c>); the message itself is in <c>ErrorMessage</c>.
    /// </summary>
    public enum ErrorType
    {
        /// <summary>No error (the default of a successful result).</summary>
        None = 0,
        /// <summary>Error.</summary>
        Error = 1,
        /// <summary>Generic error.</summary>
        GenericError = 2,
        /// <summary>A business rule was broken.</summary>
        BusinessException = 3,
        /// <summary>Record not found.</summary>
        NotFound = 4,
        /// <summary>User not found.</summary>
        UserNotFound = 5,
        /// <summary>Employee not found.</summary>
        EmployeeNotFound = 6,
        /// <summary>Employee inactive.</summary>
        EmployeeInactive = 7,
        /// <summary>Reason not found.</summary>
        ReasonNotFound = 8,
        /// <summary>Task not found.</summary>
        TaskNotFound = 9,
        /// <summary>Task not allowed.</summary>
        TaskNotAllowed = 10,
        /// <summary>Movement already exists.</summary>
        DuplicateMovement = 11,
        /// <summary>There is already a movement within the grace period.</summary>
        AlreadyHaveAMovementWithinTheGracePeriod = 12,
        /// <summary>The movement could not be saved.</summary>
        ErrorSavingMovement = 13,
        /// <summary>Offline movements are not allowed.</summary>
        CanNotMakeOfflineMarking = 14,
        /// <summary>Mobile movements are not allowed.</summary>
        MobileMovementNotAllowed = 15,
        /// <summary>This movement source is not allowed.</summary>
        ThisMovementSourceIsNotAllowed = 16,
        /// <summary>The employee must be inside a zone.</summary>
        NeedToBePresentInZone = 17,
        /// <summary>The employee has no zone.</summary>
        EmployeeNotAssignedToZone = 18,
        /// <summary>The zone is not allowed by the schedule.</summary>
        ScheduleZoneNotAllowed = 19,
        /// <summary>The employee has no work schedule.</summary>
        TheEmployeeHasNoDefinedWorkSchedule = 20,
        /// <summary>The day is validated (closed); it can't be changed.</summary>
        ValidatedDayItIsNotPossibleToMakeChanges = 21,
        /// <summary>The expiration date of field A1 is invalid.</summary>
        TheExpirationDateForFieldA1IsInvalid = 22,
        /// <summary>The citizenship card has expired.</summary>
        YourCitizenshipCardHasExpired = 23,
        /// <summary>No valid fitness (aptitude) record.</summary>
        YouDoNotHaveAValidFitnessRecord = 24,
        /// <summary>An absence already exists in that period.</summary>
        AbsenceAlreadyExists = 25,
        /// <summary>An absence can't be edited to span more than one day.</summary>
        EditAbsenceMoreThanOneDay = 26,
        /// <summary>The reason's contingent is exceeded.</summary>
        ReasonContingentExceeded = 27,
        /// <summary>Fewer days selected than the reason's minimum.</summary>
        DoNotHaveTheMinimumNumberOfDaysSelectedToUseThisAbsenceReason = 28,
        /// <summary>More days selected than the reason allows.</summary>
        SelectedMorDaysThanAllowedToBeAbleToUseThisAbsenceReason = 29,
        /// <summary>Less time selected than the reason's minimum.</summary>
        SelectedLessTimeThanAllowedToBeAbleToUseThisAbsenceReason = 30,
        /// <summary>More time selected than the reason allows.</summary>
        SelectedLongerThanAllowedToBeAbleToUseThisAbsenceRatio = 31,
        /// <summary>A vacation already exists in that period.</summary>
        VacationAlreadyExists = 32,
        /// <summary>The employee already has vacations in that period.</summary>
        ThereAreAlreadyHolidaysInThisTimePeriodForTheEmployee = 33,
        /// <summary>Another employee of the department has vacations on those days.</summary>
        ThereAreAlreadyScheduledVacationDaysForAnotherEmployeeInTheSameDepartment = 34,
        /// <summary>More days selected than available.</summary>
        CannotSelectMoreDaysThanTheDaysYouHaveAvailable = 35,
        /// <summary>No day selected.</summary>
        YouHaveToSelectAtLeastOneDay = 36,
        /// <summary>A vacation can't be edited to span more than one day.</summary>
        YouAreTryingToEditYourVacationToIncludeMoreThanOneDay = 37,
        /// <summary>Vacation days not allowed.</summary>
        VactionsDaysNotAllowed = 38
    }
}
