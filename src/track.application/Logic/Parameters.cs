/*
 * Holds the application's settings as one ParameterSettings object plus lookup lists for the
 * screens, and moves those settings between stored name/value rows and typed properties.
 * LoadParameters maps each row onto a ParameterSettings property by reflection, turning text into
 * the property's type through TryConvertParameterValue. SaveParameters goes the other way: it
 * writes one UPDATE per changed property and adds one audit entry for each, through the
 * ILogicContext. IgnoredProperties and NameMappings are used in both directions, so stored row
 * names and property names stay matched. LoadConfigurationParametro reads StartDayOfPeriod,
 * NumberOfDaysToChangePeriod and CompanyLogo from ParametersDto, so its date range depends on
 * whether settings were loaded before it runs.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using track.application.Dtos.Helpers;
using track.application.Interfaces;
using track.domain;
using track.domain.Entities;
using track.domain.Helpers;
using track.infrastructure.logging;
using track.resources.Resources.Localization;

namespace track.application.Logic
{
    public class Parameters
    {
        public enum AppLanguage
        {
            pt_PT,
            en_GB,
            fr_FR,
            es_ES
        }

        public enum OutsTypes
        {
            HOLIDAY,
            VACATION,
            ABSENCE
        }

        private readonly ILogicContext _logic;

        /// <summary>
        /// Names skipped both when loading rows and when saving changed properties, so they are
        /// never read from or written to the Parameters table.
        /// </summary>
        private static readonly HashSet<string> IgnoredProperties = new()
        {
            "TimeTrackPermitions", "DbConnected", "ServerVersion", "HardwareID", "AllAuxTab", "Months", "Years",
            "SchedulesOperations", "AllDevices", "UserAutentication", "PicturesLocation", "AnvizSerialRelations", "AppVersionName"
        };

        /// <summary>
        /// Key is the ParameterSettings property name and value is the stored row name. Loading
        /// searches by value to find the property, and saving looks up by key to find the row. For
        /// example, a row named "extraHour3030" sets RoundExtraHours.
        /// </summary>
        private static readonly Dictionary<string, string> NameMappings = new()
        {
            { "HiddeExtraHoursOnDayWithSchedule", "hiddeExtraHours" },
            { "RoundExtraHours", "extraHour3030" },
            { "ExtraHourNightShift", "initHourNightShift" },
            { "ExtraHourNightShiftEnd", "endHourNightShift" },
            { "TimeToCheckOnStart", "timeCheckBefore" }
        };

        /// <summary>
        /// Backing field, created on first read by the getter so callers never receive null.
        /// </summary>
        private Dictionary<string, string> _anvizSerialRelations;

        public Dtos.Helpers.ParameterSettings ParametersDto { get; set; }
        public ArrayList SchedulesOperations { get; set; }
        public ArrayList AllDevices { get; set; }
        public bool IsClientAdmin { get; set; }
        public AppLanguage Language { get; set; }
        public Version TimeTrackPermitions { get; set; }
        public ArrayList Months { get; set; }
        public ArrayList Years { get; set; }
        public Dictionary<string, string> AnvizSerialRelations
        {
            get
            {
                if (_anvizSerialRelations == null)
                    _anvizSerialRelations = new Dictionary<string, string>();
                return _anvizSerialRelations;
            }
            set => _anvizSerialRelations = value;
        }
        public string AppVersionName => Shared.ReplaceStrings(TimeTrackPermitions.AppVersionName);
        public string PicturesLocation { get; set; } = "";
        public bool DbConnected { get; set; } = true;
        public string ServerVersion { get; set; } = "0";
        public string HardwareID { get; set; } = "";

        public Parameters(ILogicContext logic)
        {
            _logic = logic;
            // Starts with an empty ParameterSettings so LoadParameters and
            // LoadConfigurationParametro can write into it without a null check.
            ParametersDto = new Dtos.Helpers.ParameterSettings();
        }

        /// <summary>
        /// Prepara a configuração inicial: língua, localização das imagens, período por defeito e logótipo da empresa
        /// </summary>
        public bool LoadConfigurationParametro(string pictures, bool loadCompanyLogoFromDatabase = true)
        {
            // Language is reset to pt_PT on every call, whatever was set before.
            Language = AppLanguage.pt_PT;
            ParametersDto.AutoLoadUSBfingers = true;
            PicturesLocation = pictures;

            // Guarantees a trailing backslash so a file name can be appended to PicturesLocation
            // directly.
            if (!PicturesLocation.EndsWith(@"\"))
                PicturesLocation += @"\";

            int _year = DateTime.Now.Year;
            int _month = DateTime.Now.Month;
            // Number of days in the current month, used to clamp StartDayOfPeriod. For example,
            // StartDayOfPeriod 31 in a 30-day month gives a start on day 30.
            int _dayOfPeriod = DateTime.DaysInMonth(_year, _month);

            // prepare default dates location/login
            if (ParametersDto.StartDayOfPeriod > 0)
            {
                if (ParametersDto.StartDayOfPeriod > _dayOfPeriod)
                    AppDateRange.StartDate = new DateTime(_year, _month, _dayOfPeriod);
                else
                    AppDateRange.StartDate = new DateTime(_year, _month, ParametersDto.StartDayOfPeriod);
            }
            else
                AppDateRange.StartDate = new DateTime(_year, _month, 1);

            // A start day still ahead of now means the period began last month. For example, if
            // today is day 10 and StartDayOfPeriod is 21, the start moves to day 21 of the
            // previous month. StartDate is at midnight, so on the start day itself it stays in the
            // current month.
            if (AppDateRange.StartDate > DateTime.Now)
                AppDateRange.StartDate = AppDateRange.StartDate.AddMonths(-1);

            // Once more than NumberOfDaysToChangePeriod days have passed since the start, the
            // range runs to one second before today's midnight. Otherwise the previous whole
            // period is used. Example: the start is day 21, NumberOfDaysToChangePeriod is 5 and
            // today is day 24. Day 24 is not after day 26, so the start moves back one month to
            // day 21 and the end becomes 23:59:59 on day 20 of this month.
            if (DateTime.Now > AppDateRange.StartDate.AddDays(ParametersDto.NumberOfDaysToChangePeriod))
                AppDateRange.EndDate = DateTime.Now.Date.AddSeconds(-1);
            else
            {
                AppDateRange.StartDate = AppDateRange.StartDate.AddMonths(-1);
                AppDateRange.EndDate = AppDateRange.StartDate.AddMonths(1).AddSeconds(-1);
            }

            // These built-in logo file names have no stored image, so all three logo fields are
            // cleared. The same happens when loading from the database is turned off.
            if (ParametersDto.CompanyLogo == "logo_timetrack.png" || ParametersDto.CompanyLogo == "report_logo.jpg" ||
                ParametersDto.CompanyLogo == "company.jpg" || ParametersDto.CompanyLogo == "logologic.png")
            {
                ParametersDto.CompanyLogoBytes = null;
                ParametersDto.CompanyLogoBitmap = null;
                ParametersDto.CompanyLogoImage = null;
            }
            else if (!loadCompanyLogoFromDatabase)
            {
                ParametersDto.CompanyLogoBytes = null;
                ParametersDto.CompanyLogoBitmap = null;
                ParametersDto.CompanyLogoImage = null;
            }
            else
            {
                // The company logo is read as the employee picture stored under
                // AppIdentifiers.DefaultCompanyPhoto. When no row is found, or the row has no
                // bytes, the logo fields keep their current values. When bytes are found, the
                // bitmap and image fields are cleared so that only the new bytes hold the logo.
                EmployeePictureDto emp = _logic.CrudService.GetByColumn<EmployeePictureDto>(AppIdentifiers.DefaultCompanyPhoto, "idEmployee").FirstOrDefault();
                if (emp != null && emp.ImageBytes != null)
                {
                    ParametersDto.CompanyLogoBytes = emp.ImageBytes;
                    ParametersDto.CompanyLogoBitmap = null;
                    ParametersDto.CompanyLogoImage = null;
                }
            }

            // The audit context takes its SendToCloud flag from the settings just prepared.
            _logic.RepositoryAuditContext.SendToCloud = ParametersDto.SendToCloud;

            return true;
        }

        /// <summary>
        /// Writes into parameters.ParametersDto, not into this instance's own, and returns the same
        /// object it was given. A row whose name matches no writable property is skipped without a
        /// log entry. A value that fails conversion is logged, the property keeps its previous
        /// value, and the loop continues with the next row.
        /// </summary>
        public Parameters LoadParameters(Parameters parameters, List<ParameterDto> parametersList)
        {
            try
            {
                foreach (var item in parametersList)
                {
                    var paramName = item.Name;

                    // Skip ignored properties
                    if (IgnoredProperties.Contains(paramName))
                        continue;

                    // Map the parameter name if a mapping exists
                    if (NameMappings.ContainsValue(paramName))
                    {
                        // Reverse lookup from stored row name back to property name. ContainsValue
                        // and FirstOrDefault both scan the whole dictionary.
                        paramName = NameMappings.FirstOrDefault(x => x.Value == paramName).Key;
                    }

                    var strValue = item.Value;

                    // IgnoreCase lets stored names differ in letter case from property names.
                    var pi = typeof(ParameterSettings).GetProperty(paramName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                    if (pi != null && pi.CanWrite)
                    {
                        try
                        {
                            // A property is matched by its type name only. Its value goes through
                            // GetEnumLanguage, which gives pt_PT for any unknown code instead of
                            // failing.
                            if (pi.PropertyType.Name == "AppLanguage")
                            {
                                pi.SetValue(parameters.ParametersDto, GetEnumLanguage(strValue));
                            }
                            else
                            {
                                if (TryConvertParameterValue(strValue, pi.PropertyType, out object convertedValue))
                                {
                                    pi.SetValue(parameters.ParametersDto, convertedValue);
                                }
                                else
                                {
                                    AppLog.Log.Debug($"Error converting parameter value {item.Name}: '{strValue}'");
                                    AppLog.Log.Warn($"Parameter '{item.Name}' with value '{strValue}' could not be converted to type '{pi.PropertyType.Name}'.");
                                }
                            }
                        }
                        catch (Exception eConvert)
                        {
                            AppLog.Log.Debug($"Error converting parameter value {item.Name}: {eConvert.Message}");
                            AppLog.Log.Error($"Error get parameter: {item.Name}, value: {item.Value}", eConvert);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Log.Error("Error loading parameters", ex);
            }
            return parameters;
        }

        /// <summary>
        /// Returns false instead of throwing when the text cannot become targetType. A
        /// Nullable&lt;T&gt; target is parsed as T. Blank text succeeds only for strings, which get
        /// an empty string, and for nullable types, which get null.
        /// </summary>
        private static bool TryConvertParameterValue(string value, Type targetType, out object convertedValue)
        {
            convertedValue = null;

            Type actualType = Nullable.GetUnderlyingType(targetType) ?? targetType;
            string normalized = value?.Trim();

            if (string.IsNullOrWhiteSpace(normalized))
            {
                // Example: "" for an int? property gives null and returns true. "" for an int
                // property returns false, so LoadParameters leaves the property unchanged.
                if (Nullable.GetUnderlyingType(targetType) != null || targetType == typeof(string))
                {
                    convertedValue = targetType == typeof(string) ? string.Empty : null;
                    return true;
                }

                return false;
            }

            if (actualType == typeof(string))
            {
                // String values are stored trimmed.
                convertedValue = normalized;
                return true;
            }

            if (actualType == typeof(bool))
            {
                // bool.TryParse accepts "true" and "false" in any letter case. "1" and "0" are
                // also accepted.
                if (bool.TryParse(normalized, out bool boolValue))
                {
                    convertedValue = boolValue;
                    return true;
                }

                if (normalized == "1")
                {
                    convertedValue = true;
                    return true;
                }

                if (normalized == "0")
                {
                    convertedValue = false;
                    return true;
                }

                return false;
            }

            if (actualType == typeof(int))
            {
                // Invariant culture is tried first and current culture is the fallback.
                if (int.TryParse(normalized, NumberStyles.Integer, CultureInfo.InvariantCulture, out int intValue) ||
                    int.TryParse(normalized, NumberStyles.Integer, CultureInfo.CurrentCulture, out intValue))
                {
                    convertedValue = intValue;
                    return true;
                }

                return false;
            }

            if (actualType == typeof(long))
            {
                if (long.TryParse(normalized, NumberStyles.Integer, CultureInfo.InvariantCulture, out long longValue) ||
                    long.TryParse(normalized, NumberStyles.Integer, CultureInfo.CurrentCulture, out longValue))
                {
                    convertedValue = longValue;
                    return true;
                }

                return false;
            }

            if (actualType == typeof(double))
            {
                // NumberStyles.Float has no thousands separator, so under invariant culture "1,5"
                // fails instead of becoming 15. It then falls to the current culture, where in
                // pt-PT it parses as 1.5.
                if (double.TryParse(normalized, NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleValue) ||
                    double.TryParse(normalized, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out doubleValue))
                {
                    convertedValue = doubleValue;
                    return true;
                }

                return false;
            }

            if (actualType == typeof(decimal))
            {
                // Thousands separators are removed from the invariant attempt for the same reason.
                // The current-culture fallback allows them.
                if (decimal.TryParse(normalized, NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out decimal decimalValue) ||
                    decimal.TryParse(normalized, NumberStyles.Number, CultureInfo.CurrentCulture, out decimalValue))
                {
                    convertedValue = decimalValue;
                    return true;
                }

                return false;
            }

            if (actualType == typeof(DateTime))
            {
                // Dates try current culture first, the reverse of the order used for numbers.
                if (DateTime.TryParse(normalized, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dateValue) ||
                    DateTime.TryParse(normalized, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                {
                    convertedValue = dateValue;
                    return true;
                }

                return false;
            }

            if (actualType.IsEnum)
            {
                try
                {
                    // Matches enum names in any letter case. Enum.Parse also accepts numeric text.
                    convertedValue = Enum.Parse(actualType, normalized, true);
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            try
            {
                // Any other type goes through Convert.ChangeType with invariant culture. A failure
                // returns false.
                convertedValue = Convert.ChangeType(normalized, actualType, CultureInfo.InvariantCulture);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Guarda os parametros da AppSettings
        /// </summary>
        public int SaveParameters(ParameterSettings oldParametersDto, ParameterSettings newParametersDto)
        {
            // Only properties whose values differ are written. When nothing changed, the method
            // returns 1 without touching the database; otherwise it returns whatever ExecuteCustom
            // returns.
            var modifiedProperties = Conversions.GetModifiedProperties(oldParametersDto, newParametersDto);

            if (modifiedProperties.Count > 0)
            {
                // Iniciar a construção do script
                var sql = new System.Text.StringBuilder();
                // Makes the server read date literals as year-month-day, which matches the
                // yyyy-MM-dd updatedAt value written below.
                sql.AppendLine("SET DATEFORMAT ymd");

                // Iterar sobre cada propriedade modificada e gerar o comando SQL correspondente
                foreach (var propertyName in modifiedProperties)
                {
                    var propertyInfo = typeof(ParameterSettings).GetProperty(propertyName);
                    var oldValue = propertyInfo.GetValue(oldParametersDto);
                    var newValue = propertyInfo.GetValue(newParametersDto);

                    var name = propertyName;

                    // Skip ignored properties
                    if (IgnoredProperties.Contains(name))
                        continue;

                    // Map the parameter name if a mapping exists
                    if (NameMappings.ContainsKey(name))
                    {
                        // Turns the property name into the stored row name, the reverse of the
                        // mapping in LoadParameters.
                        name = NameMappings[name];
                    }

                    {
                        // Doubling single quotes keeps the value inside the SQL string literal. A
                        // null value becomes an empty string. ToString uses the current culture,
                        // so "1,5" written in pt-PT is read back by the current-culture fallback
                        // in TryConvertParameterValue.
                        var safeValue = newValue?.ToString().Replace("'", "''");
                        // The collation makes the name match ignore both letter case and accents.
                        var updateSql = $@"UPDATE [Parameters] SET value = '{safeValue}', updatedAt = '{DateTime.Now:yyyy-MM-dd HH:mm:ss}' WHERE name COLLATE Latin1_General_CI_AI = '{name}';";

                        sql.AppendLine(updateSql);

                        // One audit entry is added for each changed property before the batched
                        // UPDATE script runs. Old and new values are serialized as single-key JSON
                        // objects keyed by the stored name.
                        var logEntry = new AuditLogDto
                        {
                            IdEmployees = _logic.EmployeeDetails.Employee.IdEmployees,
                            IpAddress = _logic.RepositoryAuditContext.IpAddress,
                            TableName = "Parameters",
                            Action = "Update",
                            ActionDate = DateTime.Now,
                            OldValues = JsonConvert.SerializeObject(new Dictionary<string, object> { { name, oldValue } }),
                            NewValues = JsonConvert.SerializeObject(new Dictionary<string, object> { { name, newValue } }),
                            App = _logic.RepositoryAuditContext.App,
                            Browser = _logic.RepositoryAuditContext.BrowserInfo,
                            Device = _logic.RepositoryAuditContext.DeviceInfo
                        };

                        _logic.CrudService.Add(logEntry);
                    }
                }

                return _logic.ExecuteCustom(sql.ToString());
            }
            else
                return 1;
        }

        /// <summary>
        /// Null or unrecognised codes fall back to pt_PT.
        /// </summary>
        public AppLanguage GetEnumLanguage(string lang)
        {
            return lang switch
            {
                "pt-PT" => AppLanguage.pt_PT,
                "en-GB" => AppLanguage.en_GB,
                "fr-FR" => AppLanguage.fr_FR,
                "es-ES" => AppLanguage.es_ES,
                _ => AppLanguage.pt_PT,
            };
        }

        /// <summary>
        /// Inverse of GetEnumLanguage. Any value outside the four members gives "pt-PT".
        /// </summary>
        public string GetStringLanguage(AppLanguage enumLang)
        {
            return enumLang switch
            {
                AppLanguage.pt_PT => "pt-PT",
                AppLanguage.en_GB => "en-GB",
                AppLanguage.fr_FR => "fr-FR",
                AppLanguage.es_ES => "es-ES",
                _ => "pt-PT",
            };
        }

        public void LoadAuxiliarParameters()
        {
            // Empties the serial relations and rebuilds the lists the screens use from localized
            // resources.
            AnvizSerialRelations = new Dictionary<string, string>();

            // Months are in calendar order, so index 0 is January.
            Months = new ArrayList { Resx.January, Resx.February, Resx.March, Resx.April, Resx.May, Resx.June, Resx.July, Resx.August, Resx.September, Resx.October, Resx.November, Resx.December };

            // Years holds 21 values. If the current year is Y, the list runs from Y-10 to Y+10.
            int year = DateTime.Now.Year - 10;

            Years = new ArrayList();
            for (int i = 0; i < 21; i++)
            {
                Years.Add(year);
                year++;
            }

            SchedulesOperations = new ArrayList { Resx.EveryDay, Resx.EveryWorkingDay, Resx.EveryWeekend, Resx.AllOddWeeks, Resx.AllEvenWeeks, Resx.EveryMonday, Resx.EveryTuesday, Resx.EveryWednesday, Resx.EveryThursday, Resx.EveryFriday, Resx.EverySaturday, Resx.EverySunday };
        }
    }
}
