using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.domain.Entities;
using static track.infrastructure.logging.AppLog;

namespace track.application.Logic
{
    public partial class Core
    {
        public bool CheckApprovedOrNot(string type, Guid idGeneral, Guid idEmployeeMakesRequest, Guid idEmployeeForWichIsRequest,
            bool automaticApproval, bool insert, bool isToApprove, Guid? idReason = null)
        {

            var context = _logic;

            var approved = false;

            try
            {
                
                //Se o funcionário que está fazendo o pedido for o próprio pedido?
                if (idEmployeeForWichIsRequest == idEmployeeMakesRequest)
                {
                    // A request made for oneself skips all approval parameters, and the caller's
                    // automaticApproval flag decides the result.
                    approved = automaticApproval;
                }

                else
                {
                    //Se for um registo novo aprovação ainda não existe
                    var approvalDto = !insert ? 
                        context.CrudService.Get<ApprovalDto>(idGeneral) ?? new ApprovalDto() 
                        : new ApprovalDto();

                    //Se existir parâmetros de aprovação?
                    if ((type == "vacations" && context.Parameters.ParametersDto.ApprovalVacationsRequired) ||
                        (type == "absences" && context.Parameters.ParametersDto.ApprovalAbsencesRequired) ||
                        (type == "moviments" && context.Parameters.ParametersDto.ApprovalMovimentsRequired) ||
                        (type == "extraHours" && context.Parameters.ParametersDto.ApprovalExtraHoursRequired) ||
                        (type == "newEmployee" && context.Parameters.ParametersDto.ApprovalNewEmployeesRequired) ||
                        (type == "editEmployee" && context.Parameters.ParametersDto.ApprovalEditEmployeesRequired) ||
                        (type == "deleteEmployee" && context.Parameters.ParametersDto.ApprovalDeleteEmployeesRequired))
                    {
                        //Se os pedidos tem que ser aprovados por níveis?
                        if (context.Parameters.ParametersDto.ApprovalByLevels && 
                            (type == "vacations" && context.Parameters.ParametersDto.ApprovalByLevelsVacations ||
                            (type == "absences" && context.Parameters.ParametersDto.ApprovalByLevelsAbsences) ||
                            (type == "moviments" && context.Parameters.ParametersDto.ApprovalByLevelsMoviments) ||
                            (type == "extraHours" && context.Parameters.ParametersDto.ApprovalByLevelsExtraHours)))
                        {
                            var lastLevel = approvalDto.LevelOfApproval;

                            var specificLevelLimit = -1;

                            //Verificar se o tipo de ausência a aprovar tem um nível de aprovação diferente
                            if (type == "absences" && idReason.HasValue && idReason != null)
                            {
                                var reasonFound = context.AuxiliarTables.Reasons.FirstOrDefault(x => x.IdReasons == idReason);
                                if (reasonFound != null && !reasonFound.AllSuperiorLevels)
                                {
                                    var levels = reasonFound.CustomApprovalLevels.Split(',');
                                    // int.TryParse writes 0 when it fails, so the value is put
                                    // back to -1 here; a leftover 0 would approve the request at
                                    // every level. An empty or non-numeric last entry means no
                                    // specific limit, and only the last comma-separated entry is
                                    // used: "1,3" gives a limit of 3.
                                    if (levels.Length > 0 && !int.TryParse(levels[levels.Length - 1], out specificLevelLimit))
                                    {
                                        specificLevelLimit = -1;
                                    }
                                }
                            }


                            //Carregar os superiores do funcionário que fez o pedido
                            var superiors = (context.CrudService.GetByColumn<EmployeeSuperiorDto>(idEmployeeForWichIsRequest, "idEmployees")).ToList();

                            //Se for uma aprovação worflow, o nível ainda não foi incrementado na aprovação e por isso é preciso incrementar depois!
                            if (isToApprove)
                            {
                                foreach (var superior in superiors)
                                {
                                    if (superior.IdEmployeesSuperior == idEmployeeMakesRequest && lastLevel < superior.Level)
                                    {
                                        lastLevel = superior.Level;
                                        break;
                                    }
                                }
                            }



                            // Count is tested first because LastOrDefault returns null on an empty
                            // list. With no superiors there is nobody to approve, so the request
                            // passes. The comparison uses the level of the last superior in the
                            // order GetByColumn returned, not the largest level.
                            if (superiors.Count == 0 || lastLevel >= superiors.LastOrDefault().Level || (specificLevelLimit > -1 && lastLevel >= specificLevelLimit))
                            {
                                approved = true;
                            }

                        }

                        //Ou se os pedidos tem que ser aprovados por um número de aprovações?
                        else if (context.Parameters.ParametersDto.RequiredNumberOfApprovals)
                        {
                            var needed = context.Parameters.ParametersDto.NumberOfApprovals;

                            //Verificar se o tipo de ausência a aprovar tem diferente
                            if (type == "absences" && idReason.HasValue && idReason != null)
                            {
                                var reasonFound = context.AuxiliarTables.Reasons.FirstOrDefault(x => x.IdReasons == idReason);
                                if (reasonFound != null && reasonFound.NumberOfApprovalsRequired > 0)
                                {
                                    needed = reasonFound.NumberOfApprovalsRequired;
                                }
                            }

                            // With isToApprove the approval being made now is not yet counted in
                            // the stored record, so one is added. For example, needed 2, stored 1,
                            // approving now gives 2 >= 2, so the request is approved.
                            if ((isToApprove ? 1 : 0) + approvalDto.NumberOfApprovals >= needed)
                            {
                                approved = true;
                            }

                        }

                        //Se não tem que ser aprovadas por níveis ou por um número mínimo de aprovações?
                        else
                        {
                            approved = true;
                        }
                    }

                    //Se para este tipo de dados não existem parâmetros de aprovação
                    else
                    {
                        approved = true;
                    }

                }

            }
            catch (Exception e)
            {
                // On any exception, false is returned.
                Log.Error("", e);
            }

            return approved;

        }

        /// <summary>
        /// Método que guarda quem aprovou os pedidos de ausência, férias, etc.
        /// </summary>
        public int AddOrUpdateApprovals(string type, Guid idGeneral, Guid idEmployeeMakesRequest, Guid idEmployeeForWichIsRequest,
            bool approved, bool isToApprove, Guid? idReason = null)
        {

            try
            {


                //Verificar se já existe aprovação para este pedido
                var approvalDto = _logic.CrudService.Get<ApprovalDto>(idGeneral);

                //Se existir, atualizar
                if (approvalDto != null)
                {

                    // The same approver is never counted twice. -2 is returned before anything is
                    // written, and the caller can tell it apart from 1.
                    if (approvalDto.IdEmployeesWhoApproved.Contains(idEmployeeMakesRequest.ToString()))
                    {
                        return -2;
                    }

                    if (isToApprove)
                    {
                        UpdateApproval(approvalDto, idEmployeeMakesRequest, type, idEmployeeForWichIsRequest, approved, idReason);

                        _logic.CrudService.Update<ApprovalDto>(approvalDto);
                    }

                }

                //Se não existir, inserir
                else
                {

                    //Caso qualquer pedido inserido possa ter ura aprovação workflow e para o tipo de pedido existem parâmetros de aprovação.
                    //Não tem significado aprovar automaticamente quando o utilizador que fez o pedido é também o utilizador que tem as permissões de aprovar, pois a aprovação é feita manual de imediato e não fica a aguardar aprovação
                    approvalDto = new ApprovalDto()
                    {
                        IdGeneral = idGeneral,
                        TypeOfApproval = type,
                        Approved = approved
                    };

                    //Se já existe aprovação antes de gravar o registo
                    if (isToApprove)
                    {
                        // Set before UpdateApproval so its membership check finds this id and does
                        // not append it a second time. This also keeps the Contains call from
                        // running on a null string.
                        approvalDto.IdEmployeesWhoApproved = idEmployeeMakesRequest.ToString();

                        //Atualizar dados de aprovação
                        UpdateApproval(approvalDto, idEmployeeMakesRequest, type, idEmployeeForWichIsRequest, approved, idReason);
                    }

                    //Guardar o nível de aprovação para tratar da aprovação por níveis, como neste momento ainda não há aprovação, o operador o valor a atribuir nível é zero
                    else
                    {
                        if (_logic.Parameters.ParametersDto.ApprovalByLevels && type == "absences" &&
                            _logic.Parameters.ParametersDto.ApprovalByLevelsAbsences)
                        {
                            //Ajustar o nível de aprovação quando o pedido de ausência vai de imediato para aprovado, por pertencer a um tipo que aprova diretamente os pedidos, embora possa ter normas de poder ser necessário que sejam aprovadas mesmo que esteja selecionado aprovação direta
                            AdjustLevelOfApproval(approvalDto, type, approved, idEmployeeMakesRequest, idEmployeeForWichIsRequest, idReason);
                        }
                    }
                    
                    _logic.CrudService.Add<ApprovalDto>(approvalDto);

                }

            }
            catch (Exception e)
            {
                Log.Error("", e);
            }

            // 1 is also returned after an exception has only been logged, and when an existing
            // record is left untouched because isToApprove is false.
            return 1;
        }

        /// <summary>
        /// Método que atualiza os dados de aprovação
        /// </summary>
        private void UpdateApproval(ApprovalDto approvalDto, Guid idEmployeeMakesRequest, string type, Guid idEmployeeForWichIsRequest,
            bool approved, Guid? idReason = null)
        {

            //Certificar que o funcionário que aprovou que ainda não aprovou anteriormente, se já tinha aprovado, não pode ser contabilizado.
            if (!approvalDto.IdEmployeesWhoApproved.Contains(idEmployeeMakesRequest.ToString()))
            {
                if (!string.IsNullOrEmpty(approvalDto.IdEmployeesWhoApproved))
                {
                    // Approver ids are kept as one string separated by ';'.
                    approvalDto.IdEmployeesWhoApproved += ";";
                }
                approvalDto.IdEmployeesWhoApproved += idEmployeeMakesRequest.ToString();
            }

            //Atualizar o número de aprovações e o nível de aprovação
            if (IsApprovalByLevelsRequired(type, false))
            {

                AdjustLevelOfApproval(approvalDto, type, approved, idEmployeeMakesRequest, idEmployeeForWichIsRequest, idReason);

            }
                
            else if (_logic.Parameters.ParametersDto.RequiredNumberOfApprovals)
            {
                approvalDto.NumberOfApprovals++;
            }

        }

        /// <summary>
        /// Ajustar o nível de aprovação em pedidos que necessitam de aprovação por níveis.
        /// Ajustar também quando o pedido de ausência vai de imediato para aprovado, por pertencer a um tipo que aprova diretamente os pedidos, embora possa ter normas de poder ser necessário que sejam aprovadas mesmo que esteja selecionado aprovação direta
        /// </summary>
        private void AdjustLevelOfApproval(ApprovalDto approvalDto, string type, bool approved, 
            Guid idEmployeeMakesRequest, Guid idEmployeeForWichIsRequest, Guid? idReason)
        {

            //Carregar os superiores do funcionário que fez o pedido
            var superiors = (_logic.CrudService.GetByColumn<EmployeeSuperiorDto>(idEmployeeForWichIsRequest, "idEmployees")).ToList();
            foreach (var superior in superiors)
            {
                // Only raises the stored level, never lowers it. The first matching superior entry
                // is the one used.
                if (superior.IdEmployeesSuperior == idEmployeeMakesRequest && approvalDto.LevelOfApproval < superior.Level)
                {
                    approvalDto.LevelOfApproval = superior.Level;
                    break;
                }
            }

            // The walk to the next custom level only runs for absences that are not approved yet.
            if (type == "absences" && idReason.HasValue && idReason != null && !approved)
            {
                var reasonFound = _logic.AuxiliarTables.Reasons.FirstOrDefault(x => x.IdReasons == idReason);
                if (reasonFound != null && !reasonFound.AllSuperiorLevels)
                {
                    // Moves the stored level forward until the next level appears in
                    // CustomApprovalLevels, so that level is the next one expected to approve. For
                    // example, level 1 with "3,4" stops at 2, because "3" is contained. The cap of
                    // 20 ends the loop when no later level is listed.
                    while (!reasonFound.CustomApprovalLevels.Contains((approvalDto.LevelOfApproval + 1).ToString()) &&
                        approvalDto.LevelOfApproval < 20)
                    {
                        approvalDto.LevelOfApproval++;
                    }
                }
            }

        }

        /// <summary>
        /// Método que guarda quem aprovou o pedido
        /// </summary>
        public void CheckTrackingRequests(Guid idGeneral, string type, Guid idEmployee, bool approved, bool delete, Guid idEmployeeApproveReject)
        {

            try
            {


                //Verificar se já existe pedido de tracking
                var trackingRequestDto = _logic.CrudService.GetByColumn<TrackingRequestDto>(idGeneral, "idGeneral").FirstOrDefault();

                // An existing tracking record is only changed when approving or deleting. Other
                // calls write nothing.
                if (trackingRequestDto != null)
                {

                    //Atualizar os dados de aprovado
                    if (approved || delete)
                    {

                        //Se o pedido necessita de aprovação por níveis
                        if (IsApprovalByLevelsRequired(type, true))
                        {
                            //Se o utilizador ainda não colocou aprovado este pedido
                            if (approved && !(trackingRequestDto.IdEmployeesApprovedRejected ?? "").Contains(idEmployeeApproveReject.ToString()))
                            {
                                trackingRequestDto.IdEmployeesApprovedRejected += (string.IsNullOrEmpty(trackingRequestDto.IdEmployeesApprovedRejected) ? "" : ";") + idEmployeeApproveReject;
                                trackingRequestDto.ApprovedRejected = approved.ToString();
                                trackingRequestDto.DateApprovedRejected = DateTime.Now;
                            }

                            if (delete && !(trackingRequestDto.IdEmployeesDeleted ?? "").Contains(idEmployeeApproveReject.ToString()))
                            {
                                trackingRequestDto.IdEmployeesDeleted += (string.IsNullOrEmpty(trackingRequestDto.IdEmployeesDeleted) ? "" : ";") + idEmployeeApproveReject;
                                trackingRequestDto.Deleted = delete.ToString();
                                trackingRequestDto.DateDeleted = DateTime.Now;
                            }

                        }

                        //Por padrão apenas pode ser aprovado por um funcionário.
                        else
                        {

                            // Outside level mode only the first approver and the first deleter are
                            // recorded. Later calls keep those values.
                            if (approved && string.IsNullOrEmpty(trackingRequestDto.IdEmployeesApprovedRejected))
                            {
                                trackingRequestDto.IdEmployeesApprovedRejected = idEmployeeApproveReject.ToString();
                                trackingRequestDto.ApprovedRejected = approved.ToString();
                                trackingRequestDto.DateApprovedRejected = DateTime.Now;
                            }

                            if (delete && string.IsNullOrEmpty(trackingRequestDto.IdEmployeesDeleted))
                            {
                                trackingRequestDto.IdEmployeesDeleted = idEmployeeApproveReject.ToString();
                                trackingRequestDto.Deleted = delete.ToString();
                                trackingRequestDto.DateDeleted = DateTime.Now;
                            }
                        }

                        _logic.CrudService.Update<TrackingRequestDto>(trackingRequestDto);

                    }

                }

                //Se não existir, inserir
                else
                {

                    trackingRequestDto = new TrackingRequestDto()
                    {
                        TypeOfTracking = type,
                        IdGeneral = idGeneral,
                        IdEmployeesRequest = idEmployee,
                        DateRequest = DateTime.Now,
                        IdEmployeesWhoMadeTheRequest = idEmployeeApproveReject
                    };

                    if (approved)
                    {
                        trackingRequestDto.ApprovedRejected = "true";
                        trackingRequestDto.IdEmployeesApprovedRejected = idEmployeeApproveReject.ToString();
                        trackingRequestDto.DateApprovedRejected = DateTime.Now;
                    }

                    // Runs after the approval block, so on a new record a delete overrides any
                    // approval fields with "false".
                    if (delete)
                    {
                        trackingRequestDto.ApprovedRejected = "false";
                        trackingRequestDto.IdEmployeesApprovedRejected = idEmployeeApproveReject.ToString();
                        trackingRequestDto.DateApprovedRejected = DateTime.Now;
                        trackingRequestDto.Deleted = "true";
                        trackingRequestDto.IdEmployeesDeleted = idEmployeeApproveReject.ToString();
                        trackingRequestDto.DateDeleted = DateTime.Now;
                    }

                    _logic.CrudService.Add<TrackingRequestDto>(trackingRequestDto);
                }



            }
            catch (Exception e)
            {
                Log.Error("", e);
            }


        }

        /// <summary>
        /// Método que calcula o resumo de férias e preenche a tabela na base de dados VacationsResume
        /// </summary>
        public VacationResumeDto CalcVacationsResume(Guid idEmployee, int year)
        {
            try
            {

                //Se já existe o resumo carregar o registo da base de dados
                var vacationResumeDto = _logic.CrudService
                    .GetByColumns<VacationResumeDto>(new Dictionary<string, object> { { "idEmployee", idEmployee }, { "year", year } })
                    .FirstOrDefault();

                // A past year without a resume gets an empty record that is stored and returned
                // without any calculation. A later call for that year loads this record instead of
                // creating one.
                if (year < DateTime.Now.Year && vacationResumeDto == null)
                {
                    vacationResumeDto = new VacationResumeDto
                    {
                        IdEmployee = idEmployee,
                        Year = year,
                        IsNew = true
                    };

                    _logic.CrudService.Add(vacationResumeDto);

                    return vacationResumeDto;
                }

                if (vacationResumeDto == null)
                {
                    vacationResumeDto = new VacationResumeDto
                    {
                        IdEmployee = idEmployee,
                        Year = year,
                        IsNew = true
                    };
                }


                //Se foi classificado manualmente não recalcular
                if (vacationResumeDto.ManualyClassified)
                    return vacationResumeDto;


                #region Calcular os dias em atraso

                var lastYear = year - 1;
                vacationResumeDto.Older = 0;

                //Verificar se existem dias em atraso (contar o total do ano passado, mais os que virão do ano antepassado menos os que foram usados no ano passado)
                var lastVacationResumeDto = _logic.CrudService.GetByColumns<VacationResumeDto>(new Dictionary<string, object> { { "idEmployee", idEmployee }, { "year", lastYear } })
                    .FirstOrDefault();

                if (lastVacationResumeDto != null)
                {
                    // Older days from two years back only carry over if they were approved. For
                    // example, a previous Total of 22, Older of 3 (approved) and Used of 20 gives
                    // 5. If Older was not approved, the result is 2.
                    var lastOld = (lastVacationResumeDto.OlderApproved ? lastVacationResumeDto.Older : 0);
                    vacationResumeDto.Older = (lastVacationResumeDto.Total + lastOld - lastVacationResumeDto.Used);
                }
                #endregion

                //Calcula total de dias de férias, podendo ser está quantidade ou alterada manualmente na classificação do resumo de férias
                vacationResumeDto.Total = vacationResumeDto.ManualyClassified ? vacationResumeDto.Total : _logic.Parameters.ParametersDto.VacationsDays;


                #region Calcular Total por Idade

                var configurationVacations = _logic.CrudService.GetAll<VacationConfigurationDto>(CrudOrderBy.Ascending("FirstYear")).ToList();
                if (configurationVacations != null && configurationVacations.Count > 0)
                {

                    //Contar idade do Funcionário
                    var employeeFound = _logic.CrudService.Get<EmployeeDto>(idEmployee);
                    if (employeeFound != null)
                    {
                        // A public-function join date with a year before 1940 is not used, and the
                        // ordinary join date is used instead.
                        var joinDate = employeeFound.PublicFunctionJoinDateDecrypt.Year < 1940
                            ? employeeFound.JoinDateDecrypt
                            : employeeFound.PublicFunctionJoinDateDecrypt;
                        // Counts years since joinDate up to today, not up to the resume year.
                        var age = MathHelper.CalculateYearsToDate(joinDate, DateTime.Now);

                        #region Calcular Total a partir do tempo que o funcionário trabalha

                        foreach (var vacationConfigurationDto in configurationVacations)
                        {
                            //Se a idade do FUncionário se enquadra neste item, sei o total de dias de férias a que tem direto
                            if (age >= vacationConfigurationDto.FirstYear && age < vacationConfigurationDto.LastYear)
                            {
                                //Se isto se encaixar no parâmetro de Dois Dias por cada mês de trabalho? e Se o utlizador entrou este ano
                                if (vacationConfigurationDto.TwoDayForEachMonthOfWork && joinDate.Year == year)
                                {
                                    // Two days per remaining month, capped at 20. For example,
                                    // joining in March gives (12 - 3) * 2 = 18, joining in January
                                    // gives 22, which is capped to 20, and joining in December
                                    // gives 0.
                                    var days = (12 - joinDate.Month) * 2;
                                    if (days > 20)
                                    {
                                        days = 20;
                                    }
                                    vacationResumeDto.Total = days;
                                }

                                //Se isto se encaixar no parâmetro de Um Dia por cada Mês de Trabalho? e Se o utlizador entrou este ano
                                else if (vacationConfigurationDto.OneDayForEachMonthOfWork && joinDate.Year == year)
                                {
                                    // One day per remaining month: joining in March gives 9.
                                    vacationResumeDto.Total = 12 - joinDate.Month;
                                }

                                // NumberDaysToAdd is added on top of both the prorated totals and
                                // the default total.
                                vacationResumeDto.Total += vacationConfigurationDto.NumberDaysToAdd;
                                break;
                            }
                        }

                        #endregion


                    }

                }
                #endregion


                #region Total de Faltas
                // Absences come from the year before the resume year. They drive both the
                // enhancement rules and the DiscountFromVacationsNextYear deduction.
                var absences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid> { idEmployee },
                    new DateTime(lastYear, 1, 1), new DateTime(lastYear, 12, 31, 23, 59, 59));
                
                var vacationEnhancementRuleConfigurations = _logic.CrudService.GetAll<VacationEnhancementRuleDto>(CrudOrderBy.Ascending("CreatedAt")).ToList();
                if (vacationEnhancementRuleConfigurations != null && vacationEnhancementRuleConfigurations.Count > 0)
                {

                    //Carregar Total de Ausências Injustificadas, com o desconto das ausências não justificadas na base de dados
                    if (absences != null && absences.Count > 0)
                    {

                        var unjustifiedAbsences = absences.Where(x => x.Reason.IsUnjustifiedAbsence).ToList();
                        var totalMinutesUnjustifiedAbsences = 0;
                        foreach (var unjustifiedAbsence in unjustifiedAbsences)
                        {
                            totalMinutesUnjustifiedAbsences += unjustifiedAbsence.Absence.Hours * 60 + unjustifiedAbsence.Absence.Minutes;

                        }

                        //Número equivalente de faltas inteiras
                        float equivalentAbsences = 0;

                        if (totalMinutesUnjustifiedAbsences > 0)
                        {

                            //Número de minutos em horas
                            var auxHours = totalMinutesUnjustifiedAbsences / 60f;

                            //Número de dias de ausências
                            double rateHours = (int)(auxHours / 8f);

                            //Resto da divisão em horas, para saber se é falta inteira ou metade da falta
                            var auxRateHours = auxHours % 8f;

                            equivalentAbsences = (int)rateHours;
                            if (auxRateHours > 0 && auxRateHours <= 4f)
                            {
                                equivalentAbsences += 0.5f;
                            }
                            else if (auxRateHours > 4f)
                            {
                                equivalentAbsences++;
                            }
                        }


                        // Takes the active rule with the smallest MaxAbsences that still covers
                        // the equivalent absences. For example, with rules at 0, 2 and 5 and 1.5
                        // absences, the rule at 2 applies. If no rule covers the count, nothing is
                        // added.
                        var configRange = vacationEnhancementRuleConfigurations
                            .Where(x => x.IsActive)
                            .OrderBy(x => x.MaxAbsences)
                            .FirstOrDefault(x => x.MaxAbsences >= (decimal)equivalentAbsences);

                        if (configRange != null)
                        {
                            vacationResumeDto.Total += configRange.NumberDaysToAdd;
                        }

                    }
                    else
                    {

                        // Without absences in the previous year, the first active rule with
                        // MaxAbsences >= 0 applies, the same as a count of zero.
                        var configRange = vacationEnhancementRuleConfigurations
                            .Where(x => x.IsActive)
                            .OrderBy(x => x.MaxAbsences)
                            .FirstOrDefault(x => x.MaxAbsences >= 0);

                        if (configRange != null)
                        {
                            vacationResumeDto.Total += configRange.NumberDaysToAdd;
                        }

                    }
                }

                #endregion

                //Carregar Total de dias de ausências que foram dadas no ano do resumo, com o desconto das ausências na base de dados
                float totalAbsences = 0;
                if (absences != null)
                {
                    var currentYearAbsences = absences.Where(x => x.Reason.DiscountFromVacationsNextYear == 1).ToList();

                    if (currentYearAbsences.Count > 0)
                    {
                        foreach (var currentYearAbsence in currentYearAbsences)
                        {
                            var timeSpan = new TimeSpan(currentYearAbsence.Absence.Hours, currentYearAbsence.Absence.Minutes, 0);
                            // More than 300 minutes counts as a full day, anything else as half a
                            // day. Exactly 5 h gives 0.5, and 5 h 01 min gives 1.
                            if (timeSpan.TotalMinutes > 300)
                            {
                                totalAbsences++;
                            }
                            else
                            {
                                totalAbsences += 0.5f;
                            }
                        }
                    }

                }
                // Absences marked DiscountFromVacationsNextYear reduce this year's total, and the
                // result can go below zero.
                vacationResumeDto.Total -= totalAbsences;

                //Se o resumo de férias foi novo, então adicionar na base de dados, caso contrário, atualizar a base de dados
                if (vacationResumeDto.IsNew)
                {
                    _logic.CrudService.Add(vacationResumeDto);
                }
                else
                {
                    _logic.CrudService.Update(vacationResumeDto);
                }

                return vacationResumeDto;

            }
            catch (Exception exception)
            {
                Log.Error("", exception);
                // On any exception, null is returned.
                return null;
            }

        }

        /// <summary>
        /// Método que atualiza o resumo de férias com os dados que não foram registados no resumo
        /// </summary>
        public void RefreshVacationsResume(Guid idEmployee, int year, string notes = "-1")
        {

            try
            {

                float totalVacationDaysUsed = 0;



                //Férias por dia
                var vacations = _logic.VacationRepository.GetVacationListDto(new List<Guid> { idEmployee },
                    new DateTime(year, 1, 1), new DateTime(year, 12, 31, 23, 59, 59), 1);

                if (vacations != null)
                {
                    foreach (var vacation in vacations)
                    {
                        totalVacationDaysUsed += vacation.NumberDays;
                    }

                }


                //Faltas descontadas nas férias
                var absences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid> { idEmployee },
                    new DateTime(year, 1, 1), new DateTime(year, 12, 31, 23, 59, 59));

                if (absences != null)
                {

                    // Absences marked DiscountFromVacations in the same year count as used
                    // vacation, using the same half-day rule of 300 minutes.
                    var currentYearAbsences = absences.Where(x => x.Reason.DiscountFromVacations == 1).ToList();

                    if (currentYearAbsences.Count > 0)
                    {
                        foreach (var currentYearAbsence in currentYearAbsences)
                        {
                            var timeSpan = new TimeSpan(currentYearAbsence.Absence.Hours, currentYearAbsence.Absence.Minutes, 0);

                            if (timeSpan.TotalMinutes > 300)
                            {
                                totalVacationDaysUsed++;
                            }
                            else
                            {
                                totalVacationDaysUsed += 0.5f;
                            }

                        }
                    }

                }


                //Carregar o resumo de férias do ano do pedido
                var vacationResumeDto = GetVacationResumeDto(idEmployee, year);

                //Se já existir atualizar
                if (vacationResumeDto != null)
                {
                    // Used is overwritten with the recount for the year, not added to.
                    vacationResumeDto.Used = totalVacationDaysUsed;

                    // "-1" means leave the stored notes unchanged. Any other value, including an
                    // empty string, replaces them.
                    if (notes != "-1")
                    {
                        vacationResumeDto.Notes = notes;
                    }


                    _logic.CrudService.Update(vacationResumeDto);

                }


            }
            catch (Exception exception)
            {
                Log.Error("", exception);
            }

        }


    }


}
