/*
 * Turns a week of time blocks into text strings for access-control time-zone settings, in four
 * layouts: fixed decimal HHmm pairs, hex byte pairs, and tab-separated "key=value" entries. Each
 * public GetTZString method takes a Hashtable that maps each DayOfWeek, or the int 7 for the
 * holiday set, to a ZkDayScheduleBlockCollection. It walks the days from Sunday to Saturday and
 * calls one private Append helper per day, and per block where the layout has blocks. A day that
 * is missing, null, has too few blocks, or throws while being read becomes an all-zero slot, so
 * every day keeps its place in the output. The instance's own fields are not used by any of the
 * formatting methods.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;

namespace track.application.Models
{
    /// <summary>
    /// Holds one time window, a start and a stop time, plus either an int day or a DayOfWeek,
    /// depending on which constructor built it. It also carries the string-building routines that
    /// read a whole week of these blocks.
    /// </summary>
    public class ZkDayScheduleBlock
    {
        /// <summary>
        /// Set only by the six-argument constructor. It keeps its default of 0 otherwise.
        /// </summary>
        private int _day;
        private DateTime _startHour;
        private DateTime _stopHour;
        /// <summary>
        /// Set only by the DayOfWeek constructor. It keeps the default, Sunday, otherwise.
        /// </summary>
        private DayOfWeek _dayOfWeek;

        public string IdAccessSchedules { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int Day => _day;
        public DateTime StopHour => _stopHour;
        public DateTime StartHour => _startHour;
        public DayOfWeek DayOfWeek => _dayOfWeek;

        public ZkDayScheduleBlock()
        {

        }

        /// <summary>
        /// Copies the identifiers as given and keeps only the hour and minute of each time, so
        /// later comparisons and formatting ignore the date and the seconds.
        /// </summary>
        public ZkDayScheduleBlock(string id, string code, string name, int day, DateTime startHour, DateTime stopHour)
        {
            IdAccessSchedules = id;
            Code = code;
            Name = name;
            _day = day;
            // Pins the date to 0001-01-01 and drops the seconds, for example 2023-style 14:05:47
            // becomes 0001-01-01 14:05:00.
            _startHour = new DateTime(1, 1, 1, startHour.Hour, startHour.Minute, 0);
            _stopHour = new DateTime(1, 1, 1, stopHour.Hour, stopHour.Minute, 0);
        }
        /// <summary>
        /// Builds a block keyed by DayOfWeek, leaving the identifiers null and Day at 0. The times
        /// are normalised the same way as in the other constructor.
        /// </summary>
        public ZkDayScheduleBlock(DayOfWeek day, DateTime startHour, DateTime stopHour)
        {
            _dayOfWeek = day;
            _startHour = new DateTime(1, 1, 1, startHour.Hour, startHour.Minute, 0);
            _stopHour = new DateTime(1, 1, 1, stopHour.Hour, stopHour.Minute, 0);
        }
        /// <summary>
        /// Uses only the first block of each day and writes its start and stop as HHmm digits with
        /// no separators. Seven days times 8 digits gives 56 characters. For example, Sunday
        /// 08:30–17:00 with every other day absent gives "08301700" followed by six "00000000".
        /// </summary>
        public string GetTZStringZK(Hashtable weekTimeZone)
        {
            StringBuilder sb = new StringBuilder();

            sb = AppendZKTimeZoneString(sb, System.DayOfWeek.Sunday, weekTimeZone);
            sb = AppendZKTimeZoneString(sb, System.DayOfWeek.Monday, weekTimeZone);
            sb = AppendZKTimeZoneString(sb, System.DayOfWeek.Tuesday, weekTimeZone);
            sb = AppendZKTimeZoneString(sb, System.DayOfWeek.Wednesday, weekTimeZone);
            sb = AppendZKTimeZoneString(sb, System.DayOfWeek.Thursday, weekTimeZone);
            sb = AppendZKTimeZoneString(sb, System.DayOfWeek.Friday, weekTimeZone);
            sb = AppendZKTimeZoneString(sb, System.DayOfWeek.Saturday, weekTimeZone);

            return sb.ToString();
        }

        /// <summary>
        /// Same 56-character layout as the one-argument overload, but picks the block with the
        /// 1-based position numberBlock for every day instead of always the first.
        /// </summary>
        public string GetTZStringZK(Hashtable weekTimeZone, int numberBlock)
        {
            StringBuilder sb = new StringBuilder();

            sb = AppendZKTimeZoneString(sb, System.DayOfWeek.Sunday, weekTimeZone, numberBlock);
            sb = AppendZKTimeZoneString(sb, System.DayOfWeek.Monday, weekTimeZone, numberBlock);
            sb = AppendZKTimeZoneString(sb, System.DayOfWeek.Tuesday, weekTimeZone, numberBlock);
            sb = AppendZKTimeZoneString(sb, System.DayOfWeek.Wednesday, weekTimeZone, numberBlock);
            sb = AppendZKTimeZoneString(sb, System.DayOfWeek.Thursday, weekTimeZone, numberBlock);
            sb = AppendZKTimeZoneString(sb, System.DayOfWeek.Friday, weekTimeZone, numberBlock);
            sb = AppendZKTimeZoneString(sb, System.DayOfWeek.Saturday, weekTimeZone, numberBlock);

            return sb.ToString();
        }
        /// <summary>
        /// Emits 24 "DayTimeN=value" entries, three blocks for each of the seven days from Sunday
        /// to Saturday, followed by three Hol1TimeN entries taken from key 7. Each entry is
        /// followed by a tab. Fixed all-zero Hol2 and Hol3 entries and a CRLF end the line.
        /// </summary>
        public string GetTZStringZKInBio(Hashtable weekTimeZone)
        {
            StringBuilder sb = new StringBuilder();

            // Block numbers 1 to 3 give the three slots per day. The helper returns a new builder
            // holding one complete "SunTimeN=value" entry, and that builder is what gets appended
            // here.
            for (int numberBlock = 1; numberBlock < 4; numberBlock++)
            {
                sb.Append(AppendZKInBioTimeZoneString(sb, System.DayOfWeek.Sunday, weekTimeZone, numberBlock, false));
                sb.Append("\t");
            }
            for (int numberBlock = 1; numberBlock < 4; numberBlock++)
            {
                sb.Append(AppendZKInBioTimeZoneString(sb, System.DayOfWeek.Monday, weekTimeZone, numberBlock, false));
                sb.Append("\t");
            }
            for (int numberBlock = 1; numberBlock < 4; numberBlock++)
            {
                sb.Append(AppendZKInBioTimeZoneString(sb, System.DayOfWeek.Tuesday, weekTimeZone, numberBlock, false));
                sb.Append("\t");
            }
            for (int numberBlock = 1; numberBlock < 4; numberBlock++)
            {
                sb.Append(AppendZKInBioTimeZoneString(sb, System.DayOfWeek.Wednesday, weekTimeZone, numberBlock, false));
                sb.Append("\t");
            }
            for (int numberBlock = 1; numberBlock < 4; numberBlock++)
            {
                sb.Append(AppendZKInBioTimeZoneString(sb, System.DayOfWeek.Thursday, weekTimeZone, numberBlock, false));
                sb.Append("\t");
            }
            for (int numberBlock = 1; numberBlock < 4; numberBlock++)
            {
                sb.Append(AppendZKInBioTimeZoneString(sb, System.DayOfWeek.Friday, weekTimeZone, numberBlock, false));
                sb.Append("\t");
            }
            for (int numberBlock = 1; numberBlock < 4; numberBlock++)
            {
                sb.Append(AppendZKInBioTimeZoneString(sb, System.DayOfWeek.Saturday, weekTimeZone, numberBlock, false));
                sb.Append("\t");
            }
            // With holiday true, the day argument only matters on the fallback paths. Entries are
            // labelled Hol1Time1 to Hol1Time3 and read from the collection stored under the int
            // key 7.
            for (int numberBlock = 1; numberBlock < 4; numberBlock++)
            {
                sb.Append(AppendZKInBioTimeZoneString(sb, System.DayOfWeek.Sunday, weekTimeZone, numberBlock, true));
                sb.Append("\t");
            }
            // Hol2 and Hol3 are always written as zeros, so only one holiday set is ever filled
            // from the table.
            sb.Append("Hol2Time1=00000000\tHol2Time2=00000000\tHol2Time3=00000000\tHol3Time1=00000000\tHol3Time2=00000000\tHol3Time3=00000000\r\n");   //Holiday
            return sb.ToString();
        }
        /// <summary>
        /// Writes each day's chosen block as four lowercase two-digit hex bytes, separated by
        /// single spaces, with one space between days. For example, 08:30–17:00 becomes "08 1e 11
        /// 00", and an empty day becomes "00 00 00 00".
        /// </summary>
        public string GetTZStringFK(Hashtable weekTimeZone, int numberBlock)
        {
            StringBuilder sb = new StringBuilder();

            sb = AppendFKTimeZoneString(sb, System.DayOfWeek.Sunday, weekTimeZone, numberBlock);
            sb.Append(" ");
            sb = AppendFKTimeZoneString(sb, System.DayOfWeek.Monday, weekTimeZone, numberBlock);
            sb.Append(" ");
            sb = AppendFKTimeZoneString(sb, System.DayOfWeek.Tuesday, weekTimeZone, numberBlock);
            sb.Append(" ");
            sb = AppendFKTimeZoneString(sb, System.DayOfWeek.Wednesday, weekTimeZone, numberBlock);
            sb.Append(" ");
            sb = AppendFKTimeZoneString(sb, System.DayOfWeek.Thursday, weekTimeZone, numberBlock);
            sb.Append(" ");
            sb = AppendFKTimeZoneString(sb, System.DayOfWeek.Friday, weekTimeZone, numberBlock);
            sb.Append(" ");
            sb = AppendFKTimeZoneString(sb, System.DayOfWeek.Saturday, weekTimeZone, numberBlock);

            return sb.ToString();
        }
        /// <summary>
        /// Zero-pads hour and minute to two decimal digits each, so 9:05 becomes "0905".
        /// </summary>
        private string GetStringHour(DateTime date)
        {
            string hours = date.Hour.ToString("00");
            string minutes = date.Minute.ToString("00");
            StringBuilder sb = new StringBuilder();
            sb.Append(hours).Append(minutes);
            return sb.ToString();
        }
        /// <summary>
        /// Formats hour and minute as two lowercase hex digits each, separated by a space, so 17:30
        /// becomes "11 1e".
        /// </summary>
        private string GetStringHourInHex(DateTime date)
        {
            string hours = date.Hour.ToString("x2");
            string minutes = date.Minute.ToString("x2");
            StringBuilder sb = new StringBuilder();
            sb.Append(hours).Append(" ").Append(minutes);
            return sb.ToString();
        }
        /// <summary>
        /// Appends the first block of the given day as 8 digits, start then stop. Each fallback
        /// case appends "00000000" and returns the same builder it was given.
        /// </summary>
        private StringBuilder AppendZKTimeZoneString(StringBuilder sb, DayOfWeek day, Hashtable weekTimeZone)
        {
            try
            {
                // A missing day, a null entry and an empty collection each fall through to the
                // zero branches below.
                if (weekTimeZone.ContainsKey(day))
                {
                    if (weekTimeZone[day] != null)
                    {
                        ZkDayScheduleBlockCollection zkScheduleBlockCollection = ((ZkDayScheduleBlockCollection)weekTimeZone[day]);
                        // The check is Count > 0, not a block number, because this overload always
                        // reads index 0.
                        if (zkScheduleBlockCollection.Count > 0)
                        {
                            ZkDayScheduleBlock zkScheduleBlock = zkScheduleBlockCollection[0];
                            sb.Append(GetStringHour(zkScheduleBlock.StartHour));
                            sb.Append(GetStringHour(zkScheduleBlock.StopHour));
                        }
                        else
                        {
                            sb.Append(GetStringHour(new DateTime(1, 1, 1, 0, 0, 0)));
                            sb.Append(GetStringHour(new DateTime(1, 1, 1, 0, 0, 0)));
                        }
                    }
                    else
                    {
                        sb.Append(GetStringHour(new DateTime(1, 1, 1, 0, 0, 0)));
                        sb.Append(GetStringHour(new DateTime(1, 1, 1, 0, 0, 0)));
                    }
                }
                else
                {
                    sb.Append(GetStringHour(new DateTime(1, 1, 1, 0, 0, 0)));
                    sb.Append(GetStringHour(new DateTime(1, 1, 1, 0, 0, 0)));
                }
            }
            catch
            {
                // Reached on any exception, for example when weekTimeZone itself is null or the
                // value is not a ZkDayScheduleBlockCollection. The slot is still filled with
                // zeros, so the fixed width is kept.
                sb.Append(GetStringHour(new DateTime(1, 1, 1, 0, 0, 0)));
                sb.Append(GetStringHour(new DateTime(1, 1, 1, 0, 0, 0)));
            }
            return sb;
        }
        /// <summary>
        /// Reads the block at index blockNumber - 1. With blockNumber 0, Count &gt;= 0 passes,
        /// index -1 throws, and the catch writes zeros. The same happens for a negative number.
        /// </summary>
        private StringBuilder AppendZKTimeZoneString(StringBuilder sb, DayOfWeek day, Hashtable weekTimeZone, int blockNumber)
        {
            try
            {
                if (weekTimeZone.ContainsKey(day))
                {
                    if (weekTimeZone[day] != null)
                    {
                        ZkDayScheduleBlockCollection zkScheduleBlockCollection = ((ZkDayScheduleBlockCollection)weekTimeZone[day]);
                        // A day with 2 blocks and blockNumber 3 fails this test and writes
                        // "00000000" instead of throwing.
                        if (zkScheduleBlockCollection.Count >= blockNumber)
                        {
                            ZkDayScheduleBlock zkScheduleBlock = zkScheduleBlockCollection[blockNumber - 1];
                            sb.Append(GetStringHour(zkScheduleBlock.StartHour));
                            sb.Append(GetStringHour(zkScheduleBlock.StopHour));
                        }
                        else
                        {
                            sb.Append(GetStringHour(new DateTime(1, 1, 1, 0, 0, 0)));
                            sb.Append(GetStringHour(new DateTime(1, 1, 1, 0, 0, 0)));
                        }
                    }
                    else
                    {
                        sb.Append(GetStringHour(new DateTime(1, 1, 1, 0, 0, 0)));
                        sb.Append(GetStringHour(new DateTime(1, 1, 1, 0, 0, 0)));
                    }
                }
                else
                {
                    sb.Append(GetStringHour(new DateTime(1, 1, 1, 0, 0, 0)));
                    sb.Append(GetStringHour(new DateTime(1, 1, 1, 0, 0, 0)));
                }
            }
            catch
            {
                sb.Append(GetStringHour(new DateTime(1, 1, 1, 0, 0, 0)));
                sb.Append(GetStringHour(new DateTime(1, 1, 1, 0, 0, 0)));
            }
            return sb;
        }
        /// <summary>
        /// Follows the same lookup and fallback rules as the numbered ZK helper, but writes hex
        /// byte pairs through GetStringHourInHex. A space goes between the start pair and the stop
        /// pair.
        /// </summary>
        private StringBuilder AppendFKTimeZoneString(StringBuilder sb, DayOfWeek day, Hashtable weekTimeZone, int blockNumber)
        {
            try
            {
                if (weekTimeZone.ContainsKey(day))
                {
                    if (weekTimeZone[day] != null)
                    {
                        ZkDayScheduleBlockCollection zkScheduleBlockCollection = ((ZkDayScheduleBlockCollection)weekTimeZone[day]);
                        if (zkScheduleBlockCollection.Count >= blockNumber)
                        {
                            ZkDayScheduleBlock zkScheduleBlock = zkScheduleBlockCollection[blockNumber - 1];
                            sb.Append(GetStringHourInHex(zkScheduleBlock.StartHour));
                            sb.Append(" ");
                            sb.Append(GetStringHourInHex(zkScheduleBlock.StopHour));
                        }
                        else
                        {
                            sb.Append(GetStringHourInHex(new DateTime(1, 1, 1, 0, 0, 0)));
                            sb.Append(" ");
                            sb.Append(GetStringHourInHex(new DateTime(1, 1, 1, 0, 0, 0)));
                        }
                    }
                    else
                    {
                        sb.Append(GetStringHourInHex(new DateTime(1, 1, 1, 0, 0, 0)));
                        sb.Append(" ");
                        sb.Append(GetStringHourInHex(new DateTime(1, 1, 1, 0, 0, 0)));
                    }
                }
                else
                {
                    sb.Append(GetStringHourInHex(new DateTime(1, 1, 1, 0, 0, 0)));
                    sb.Append(" ");
                    sb.Append(GetStringHourInHex(new DateTime(1, 1, 1, 0, 0, 0)));
                }
            }
            catch
            {
                sb.Append(GetStringHourInHex(new DateTime(1, 1, 1, 0, 0, 0)));
                sb.Append(" ");
                sb.Append(GetStringHourInHex(new DateTime(1, 1, 1, 0, 0, 0)));
            }
            return sb;
        }
        /// <summary>
        /// Ignores the incoming builder's contents. Every path replaces sb with a new "Key="
        /// builder from GetWeekDay and fills in the value, and the caller appends the returned
        /// builder.
        /// </summary>
        private StringBuilder AppendZKInBioTimeZoneString(StringBuilder sb, DayOfWeek day, Hashtable weekTimeZone, int blockNumber, bool holiday)
        {
            try
            {

                if (holiday)
                {
                    // Holiday blocks are stored under the boxed int 7, not under a DayOfWeek
                    // value, so a Hashtable lookup with DayOfWeek keys does not find them.
                    if (weekTimeZone.ContainsKey(7))
                    {
                        if (weekTimeZone[7] != null)
                        {
                            ZkDayScheduleBlockCollection zkScheduleBlockCollection = ((ZkDayScheduleBlockCollection)weekTimeZone[7]);
                            if (zkScheduleBlockCollection.Count >= blockNumber)
                            {
                                ZkDayScheduleBlock zkScheduleBlock = zkScheduleBlockCollection[blockNumber - 1];
                                // The day passed here makes no difference, because GetWeekDay
                                // ignores it when holiday is true.
                                sb = GetWeekDay(DayOfWeek.Sunday, blockNumber, true);
                                // Packs the times as decimal HHmm numbers, so 08:30 becomes 830
                                // and 17:00 becomes 1700. These numbers are then rewritten in hex.
                                var startHour = zkScheduleBlock.StartHour.Hour * 100 + zkScheduleBlock.StartHour.Minute;
                                var endHour = zkScheduleBlock.StopHour.Hour * 100 + zkScheduleBlock.StopHour.Minute;
                                var hexStartHour = startHour.ToString("x");
                                var hexEndHour = endHour.ToString("x");
                                var hexTime = hexStartHour;
                                // Left-pads the stop value to four hex digits, so the result
                                // equals start * 65536 + stop. For 830 ("33e") and 1700 ("6a4"),
                                // this builds "33e06a4", which parses to 54396580.
                                for (int i = hexEndHour.Length; i < 4; i++)
                                {
                                    hexTime += "0";
                                }
                                hexTime += hexEndHour;
                                // The largest start value, 2359, is 0x937, so the packed value
                                // stays well below int.MaxValue and parsing cannot overflow for
                                // valid times.
                                var intTimeZone = int.Parse(hexTime, System.Globalization.NumberStyles.HexNumber);
                                sb.Append(intTimeZone.ToString());
                            }
                            else
                            {
                                // An empty slot is written as the literal text "00000000", while a
                                // filled slot is written as a decimal integer with no fixed width.
                                sb = GetWeekDay(day, blockNumber, true);
                                sb.Append("0000");
                                sb.Append("0000");

                            }
                        }
                        else
                        {
                            sb = GetWeekDay(day, blockNumber, true);
                            sb.Append("0000");
                            sb.Append("0000");
                        }
                    }
                    else
                    {
                        sb = GetWeekDay(day, blockNumber, true);
                        sb.Append("0000");
                        sb.Append("0000");
                    }
                }
                else
                {
                    // The weekday path uses the same lookup, packing and fallbacks as the holiday
                    // branch, but is keyed by the DayOfWeek itself.
                    if (weekTimeZone.ContainsKey(day))
                    {
                        if (weekTimeZone[day] != null)
                        {
                            ZkDayScheduleBlockCollection zkScheduleBlockCollection = ((ZkDayScheduleBlockCollection)weekTimeZone[day]);
                            if (zkScheduleBlockCollection.Count >= blockNumber)
                            {
                                ZkDayScheduleBlock zkScheduleBlock = zkScheduleBlockCollection[blockNumber - 1];
                                sb = GetWeekDay(day, blockNumber, false);
                                var startHour = zkScheduleBlock.StartHour.Hour * 100 + zkScheduleBlock.StartHour.Minute;
                                var endHour = zkScheduleBlock.StopHour.Hour * 100 + zkScheduleBlock.StopHour.Minute;
                                var hexStartHour = startHour.ToString("x");
                                var hexEndHour = endHour.ToString("x");
                                var hexTime = hexStartHour;
                                for (int i = hexEndHour.Length; i < 4; i++)
                                {
                                    hexTime += "0";
                                }
                                hexTime += hexEndHour;
                                var intTimeZone = int.Parse(hexTime, System.Globalization.NumberStyles.HexNumber);
                                sb.Append(intTimeZone.ToString());
                            }
                            else
                            {
                                sb = GetWeekDay(day, blockNumber, false);
                                sb.Append("0000");
                                sb.Append("0000");

                            }
                        }
                        else
                        {
                            sb = GetWeekDay(day, blockNumber, false);
                            sb.Append("0000");
                            sb.Append("0000");
                        }
                    }
                    else
                    {
                        sb = GetWeekDay(day, blockNumber, false);
                        sb.Append("0000");
                        sb.Append("0000");
                    }
                }
            }
            catch
            {
                // The fallback on an exception always writes the zero value.
                sb = GetWeekDay(day, blockNumber, false);
                sb.Append("0000");
                sb.Append("0000");
            }
            return sb;
        }
        /// <summary>
        /// Builds the left side of an entry, such as "MonTime2=" or "Hol1Time3=". With holiday
        /// true, the day argument is not used.
        /// </summary>
        private StringBuilder GetWeekDay(DayOfWeek day, int blockNumber, bool holiday)
        {
            StringBuilder sb = new StringBuilder();
            if (holiday)
            {
                // Only Hol1 is produced here, since Hol2 and Hol3 are written as a fixed string by
                // GetTZStringZKInBio.
                sb.Append("Hol1Time").Append(blockNumber);
            }
            else
            {
                switch (day)
                {
                    case DayOfWeek.Monday:
                        sb.Append("MonTime").Append(blockNumber);
                        break;

                    case DayOfWeek.Tuesday:
                        sb.Append("TueTime").Append(blockNumber);
                        break;

                    case DayOfWeek.Wednesday:
                        sb.Append("WedTime").Append(blockNumber);
                        break;

                    case DayOfWeek.Thursday:
                        sb.Append("ThuTime").Append(blockNumber);
                        break;

                    case DayOfWeek.Friday:
                        sb.Append("FriTime").Append(blockNumber);
                        break;

                    case DayOfWeek.Saturday:
                        sb.Append("SatTime").Append(blockNumber);
                        break;

                    case DayOfWeek.Sunday:
                        sb.Append("SunTime").Append(blockNumber);
                        break;
                }
            }
            // A DayOfWeek outside the seven named values matches no case and leaves just "=".
            sb.Append("=");
            return sb;
        }
    }
}
