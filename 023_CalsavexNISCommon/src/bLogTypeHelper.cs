/*
 * Sorts the values of the LogType enum into fixed named groups such as alarms, errors, devices,
 * and users and cards. It also defines the log written for virtual variable changes. Each group
 * property of LogTypeHelper fills a private static list on its first read and returns that same
 * list afterwards. AllLogs holds every enum value, and OtherLogs is AllLogs minus the union of all
 * fourteen groups, computed with LogTypeComparer. A type may sit in more than one group.
 * VirtualVariableLog builds a Log for a variable id, either as a deletion or as a value change.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using Translation;

namespace Calsavex.NIS.Common
{


    #region LogTypeHelper
    /// <summary>
    /// Every group getter follows one pattern. The backing list starts empty, and the getter adds
    /// its fixed members when Count is zero. Every later read returns the same List instance, so a
    /// caller that adds to or removes from a returned list changes it for every other caller.
    /// </summary>
    public static class LogTypeHelper
    {
        /// <summary>
        /// Alarm group. LOG_DV_FAILURE, LOG_RL_ON_HIGH and LOG_RL_ON_LOW are also listed in Errors,
        /// so membership is not exclusive. A caller testing Contains on both groups gets true from
        /// each for those three types.
        /// </summary>
        public static List<LogType> AlarmLogs
        {
            get
            {
                // A zero Count is the only sign of a first read. If a caller empties the returned
                // list, the next read refills it. If a caller adds to the list before any read,
                // the defaults are never added.
                if (alarms.Count == 0)
                {
                    // Members are appended in this order, and callers enumerating the group see
                    // them in the same order.
                    alarms.Add(LogType.LOG_ZN_ALARM);
                    alarms.Add(LogType.LOG_ZN_OPENED);
                    alarms.Add(LogType.LOG_ZN_HIGH_TEMPERATURE);
                    alarms.Add(LogType.LOG_ZN_LOW_TEMPERATURE);
                    alarms.Add(LogType.LOG_ZN_HUMIDITY);
                    alarms.Add(LogType.LOG_ZN_SMOKE);
                    alarms.Add(LogType.LOG_ZN_FIRE);
                    alarms.Add(LogType.LOG_ZN_PANIC);
                    alarms.Add(LogType.LOG_DV_NDETECTED_SUSPEND);
                    alarms.Add(LogType.LOG_DV_NDETECTED_RESUME);
                    alarms.Add(LogType.LOG_DV_NDETECTED_LGOOUT_SUSPEND);
                    alarms.Add(LogType.LOG_DV_NDETECTED_LGOOUT_RESUME);
                    alarms.Add(LogType.LOG_DV_MOTION_DETECTION_SUSPEND);
                    alarms.Add(LogType.LOG_DV_MOTION_DETECTION_RESUME);
                    alarms.Add(LogType.LOG_GP_CATEGORY_STATE_SUSPEND);
                    alarms.Add(LogType.LOG_GP_CATEGORY_STATE_RESUME);
                    alarms.Add(LogType.LOG_DV_FAILURE);
                    alarms.Add(LogType.LOG_RL_ON_HIGH);
                    alarms.Add(LogType.LOG_RL_ON_LOW);
                    alarms.Add(LogType.LOG_ZN_WATER_LEAK);
                    alarms.Add(LogType.LOG_ZN_GAS);
                    alarms.Add(LogType.LOG_ZN_DURESS);
                    alarms.Add(LogType.LOG_ZN_INTRUSION);
                    alarms.Add(LogType.LOG_ZN_TAMPER);
                    alarms.Add(LogType.LOG_DV_MCBF_100);
                    alarms.Add(LogType.LOG_DV_MCBF_75);
                    alarms.Add(LogType.LOG_DV_MCBF_50);
                    alarms.Add(LogType.LOG_DV_MCBF_25);
                    alarms.Add(LogType.LOG_NL_ENTERING_THREAT);
                    alarms.Add(LogType.LOG_NL_ESCAPEING_THREAT);
                    alarms.Add(LogType.LOG_NL_INTERGRITY_VIOLATION);
                    alarms.Add(LogType.LOG_NL_ENROLLMENT);
                    alarms.Add(LogType.LOG_PA_JOYSTICK_ALARM);
                    alarms.Add(LogType.LOG_PA_KEYBOARD_ALARM);
                    alarms.Add(LogType.LOG_PA_MOBILE_ALARM);
                    alarms.Add(LogType.LOG_PA_PERIMETERS_ALARM);
                    alarms.Add(LogType.LOG_ZN_ALARM_VALIDATED);
                }
                return alarms;

            }
        }
        /// <summary>
        /// Violation group of four types: zone and bypass violations, plus the masked and unmasked
        /// zone variants.
        /// </summary>
        public static List<LogType> Violations
        {
            get
            {
                // Same one-time fill as AlarmLogs; with four entries, Count is 4 after the first
                // read and the block is skipped from then on.
                if (violations.Count == 0)
                {
                    violations.Add(LogType.LOG_ZN_VIOLATED);
                    violations.Add(LogType.LOG_BP_VIOLATED);
                    violations.Add(LogType.LOG_ZN_VIOLATED_MASKED);
                    violations.Add(LogType.LOG_ZN_VIOLATED_UNMASKED);
                }

                return violations;
            }
        }
        /// <summary>
        /// Sabotage group of the opened, closed, sabotaged and stopped device states.
        /// </summary>
        public static List<LogType> Sabotages
        {
            get
            {
                if (sabotages.Count == 0)
                {
                    sabotages.Add(LogType.LOG_DV_SABOTAGE_OPENED);
                    sabotages.Add(LogType.LOG_DV_SABOTAGE_CLOSED);
                    sabotages.Add(LogType.LOG_DV_SABOTAGED);
                    sabotages.Add(LogType.LOG_DV_SABOTAGE_STOPPED);
                }

                return sabotages;
            }
        }
        /// <summary>
        /// Damage group. Besides the device damage states, it holds LOG_RL_TEST_FAILED,
        /// LOG_RL_TEST_PASSED and LOG_ZN_INVALID_TRAP, while LOG_RL_TEST_ERROR belongs to Errors
        /// instead.
        /// </summary>
        public static List<LogType> Damages
        {
            get
            {
                if (damages.Count == 0)
                {
                    damages.Add(LogType.LOG_DV_DAMAGED);
                    damages.Add(LogType.LOG_DV_DAMAGE);
                    damages.Add(LogType.LOG_DV_DAMAGE_OPENED);
                    damages.Add(LogType.LOG_DV_DAMAGE_CLOSED);
                    damages.Add(LogType.LOG_RL_TEST_FAILED);
                    damages.Add(LogType.LOG_RL_TEST_PASSED);
                    damages.Add(LogType.LOG_ZN_INVALID_TRAP);
                }

                return damages;
            }
        }
        /// <summary>
        /// Operation group of actions such as bypass, reset, public address control, name changes
        /// and command execution and commit. LOG_ST_SERVISE_START and LOG_ST_SERVISE_STOP belong
        /// here, while the similarly named LOG_SC_SERVISE_* members are in Service, because they
        /// are separate enum values.
        /// </summary>
        public static List<LogType> Operations
        {
            get
            {
                if (operations.Count == 0)
                {
                    operations.Add(LogType.LOG_ZN_BYPASS);
                    operations.Add(LogType.LOG_ZN_UNBYPASS);
                    operations.Add(LogType.LOG_ZN_RESET);
                    operations.Add(LogType.LOG_DV_RESET);
                    operations.Add(LogType.LOG_GP_OFF);
                    operations.Add(LogType.LOG_PA_ON);
                    operations.Add(LogType.LOG_PA_OFF);
                    operations.Add(LogType.LOG_PA_MUTE);
                    operations.Add(LogType.LOG_PA_UNMUTE);
                    operations.Add(LogType.LOG_PA_CLEAR);
                    operations.Add(LogType.LOG_PA_ZONE_ADD);
                    operations.Add(LogType.LOG_PA_ZONE_REMOVE);
                    operations.Add(LogType.LOG_PA_ZONES_REMOVE);
                    operations.Add(LogType.LOG_MC_TAASIS);
                    operations.Add(LogType.LOG_MC_NAME_CHANGE);
                    operations.Add(LogType.LOG_ST_SERVISE_START);
                    operations.Add(LogType.LOG_ST_UNINST);
                    operations.Add(LogType.LOG_ST_SERVISE_STOP);
                    operations.Add(LogType.LOG_SC_COMMAND_EXECUSION);
                    operations.Add(LogType.LOG_SC_COMMAND_COMMIT);
                    operations.Add(LogType.LOG_SC_COMMAND_COMMIT_F);
                }
                return operations;
            }
        }
        /// <summary>
        /// Error group of connection, bank, license, sync, relay, FTP, replay and firmware
        /// failures. It shares three members with AlarmLogs, so removing one from either list
        /// leaves it in the other.
        /// </summary>
        public static List<LogType> Errors
        {
            get
            {
                if (errors.Count == 0)
                {
                    errors.Add(LogType.LOG_DV_NDETECTED);
                    errors.Add(LogType.LOG_SE_CONNECTION_LOST);
                    errors.Add(LogType.LOG_SE_UNABLE_TO_CONNECT);
                    errors.Add(LogType.LOG_SE_UN_BANK_FAIL);
                    errors.Add(LogType.LOG_SE_BANK_ERROR);
                    errors.Add(LogType.LOG_VC_ALARM_STREAM_ERROR);
                    errors.Add(LogType.LOG_AM_OSC_LIC_ERROR);
                    errors.Add(LogType.LOG_DV_OUT_OF_SYNC);
                    errors.Add(LogType.LOG_DV_FAILURE);
                    errors.Add(LogType.LOG_RL_ON_HIGH);
                    errors.Add(LogType.LOG_RL_ON_LOW);
                    errors.Add(LogType.LOG_RL_TEST_ERROR);
                    errors.Add(LogType.LOG_FL_UPDATE_ERROR);
                    errors.Add(LogType.LOG_NL_INRERNET_DISCONNECTED);
                    errors.Add(LogType.LOG_NL_FTP_UPLOAD);
                    errors.Add(LogType.LOG_NL_FTP_ERROR);
                    errors.Add(LogType.LOG_NL_FTP_FAILURE);
                    errors.Add(LogType.LOG_NL_FTP_TIMEOUT);
                    errors.Add(LogType.LOG_NL_FTP_OP_ABORTED);
                    errors.Add(LogType.LOG_NL_FTP_OP_TIMEDOUT);
                    errors.Add(LogType.LOG_RP_ERROR);
                    errors.Add(LogType.LOG_RP_TIMEOUT);
                    errors.Add(LogType.LOG_NL_CH_ERROR);
                    errors.Add(LogType.LOG_SE_FLOODING);
                    errors.Add(LogType.LOG_DV_UPDATE_FIRMWARE_FAILED);
                }
                return errors;
            }
        }
        /// <summary>
        /// Operator group of login, logout, password change and lock events under the NL, OP and PA
        /// prefixes, plus LOG_PA_MOVING.
        /// </summary>
        public static List<LogType> Operators
        {
            get
            {
                if (operators.Count == 0)
                {
                    operators.Add(LogType.LOG_NL_LOGIN);
                    operators.Add(LogType.LOG_NL_LOGOUT);
                    operators.Add(LogType.LOG_OP_CHANGE_PASSWORD);
                    operators.Add(LogType.LOG_OP_LOCK);
                    operators.Add(LogType.LOG_OP_UNLOCK);
                    operators.Add(LogType.LOG_OP_LOGIN);
                    operators.Add(LogType.LOG_OP_LOGOUT);
                    operators.Add(LogType.LOG_PA_LOGIN);
                    operators.Add(LogType.LOG_PA_LOGOUT);
                    operators.Add(LogType.LOG_PA_MOVING);
                }
                return operators;
            }
        }
        /// <summary>
        /// Virtual zone group holding only the two switches between normal and mix mode.
        /// </summary>
        public static List<LogType> VirtualZones
        {
            get
            {
                if (virtualZones.Count == 0)
                {
                    virtualZones.Add(LogType.LOG_MZ_NORMAL_TO_MIX);
                    virtualZones.Add(LogType.LOG_MZ_MIX_TO_NORMAL);
                }
                return virtualZones;
            }
        }
        /// <summary>
        /// Application group of start, install and install wizard, stop, and MC login, logout,
        /// update, backup and restore events.
        /// </summary>
        public static List<LogType> Application
        {
            get
            {
                if (application.Count == 0)
                {
                    application.Add(LogType.LOG_ST_START);
                    application.Add(LogType.LOG_ST_INST);
                    application.Add(LogType.LOG_ST_INST_WIZRD);
                    application.Add(LogType.LOG_ST_INST_WIZRD_FINISH);
                    application.Add(LogType.LOG_ST_INST_WIZRD_EXIT);
                    application.Add(LogType.LOG_ST_STOP);
                    application.Add(LogType.LOG_MC_LOGIN);
                    application.Add(LogType.LOG_MC_LOGOUT);
                    application.Add(LogType.LOG_MC_UPDATE);
                    application.Add(LogType.LOG_MC_BACKUP);
                    application.Add(LogType.LOG_MC_RESTORE);
                    application.Add(LogType.LOG_MC_RESTORE_FROM_REMOTE_SERVER);
                }
                return application;
            }
        }
        /// <summary>
        /// Device group, the largest list, covering the RT, AA, DV, RL, GP, PA, MC and VC prefixes.
        /// A LogType that is added to the enum but placed in no group falls into OtherLogs. A new
        /// type has to be listed in some group to stay out of it.
        /// </summary>
        public static List<LogType> Devices
        {
            get
            {
                if (devices.Count == 0)
                {
                    devices.Add(LogType.LOG_RT_CONNECTED);
                    devices.Add(LogType.LOG_RT_DISCONNECTED);
                    devices.Add(LogType.LOG_RT_OPERATIONAL);
                    devices.Add(LogType.LOG_RT_STREAMING);
                    devices.Add(LogType.LOG_RT_WATCHDOG);
                    devices.Add(LogType.LOG_RT_LOST_LINK);
                    devices.Add(LogType.LOG_RT_AUTHORIZATION);
                    devices.Add(LogType.LOG_RT_AUTHORIZATION_ERROR);
                    devices.Add(LogType.LOG_RT_REC);
                    devices.Add(LogType.LOG_RT_NO_REC);
                    devices.Add(LogType.LOG_RT_REC_PATH_ERROR);
                    devices.Add(LogType.LOG_RT_PLAY);
                    devices.Add(LogType.LOG_RT_STOP);
                    devices.Add(LogType.LOG_RT_PAUSE);
                    devices.Add(LogType.LOG_RT_SEEK);
                    devices.Add(LogType.LOG_AA_CONNECTED);
                    devices.Add(LogType.LOG_DV_LOGIN);
                    devices.Add(LogType.LOG_DV_CONNECTED);
                    devices.Add(LogType.LOG_DV_DISCONNECTED);
                    devices.Add(LogType.LOG_DV_OPERATIONAL);
                    devices.Add(LogType.LOG_DV_FAILOVER);
                    devices.Add(LogType.LOG_DV_FAILURE_RECOVERY);
                    devices.Add(LogType.LOG_DV_BYPASS);
                    devices.Add(LogType.LOG_DV_UNBYPASS);
                    devices.Add(LogType.LOG_DV_MASKED);
                    devices.Add(LogType.LOG_DV_UNMASKED);
                    devices.Add(LogType.LOG_DV_POWER_UP);
                    devices.Add(LogType.LOG_DV_POWER_DOWN);
                    devices.Add(LogType.LOG_DV_FORMAT);
                    devices.Add(LogType.LOG_DV_LOGOUT);
                    devices.Add(LogType.LOG_DV_ARMED);
                    devices.Add(LogType.LOG_DV_DISARMED);
                    devices.Add(LogType.LOG_DV_DOOR_OPENED);
                    devices.Add(LogType.LOG_DV_DOOR_CLOSED);
                    devices.Add(LogType.LOG_DV_DOOR_LOCKED);
                    devices.Add(LogType.LOG_DV_DOOR_UNLOCKED);
                    devices.Add(LogType.LOG_RL_ON);
                    devices.Add(LogType.LOG_GP_STATE_CHANGED);
                    devices.Add(LogType.LOG_GP_ON);
                    devices.Add(LogType.LOG_RL_OFF);
                    devices.Add(LogType.LOG_PA_AUTO_ON);
                    devices.Add(LogType.LOG_PA_INCLUDED);
                    devices.Add(LogType.LOG_PA_EXCLUDED);
                    devices.Add(LogType.LOG_PA_DELETE);
                    devices.Add(LogType.LOG_MC_ON);
                    devices.Add(LogType.LOG_MC_UPDATE_FIRMWARE);
                    devices.Add(LogType.LOG_MC_RESTART);
                    devices.Add(LogType.LOG_MC_SHUTDOWN);
                    devices.Add(LogType.LOG_MC_SCAN);
                    devices.Add(LogType.LOG_MC_SYNC);
                    devices.Add(LogType.LOG_MC_USER_IN_OP);
                    devices.Add(LogType.LOG_MC_USER_IN_BLOCK);
                    devices.Add(LogType.LOG_MC_WRITE);
                    devices.Add(LogType.LOG_AA_WRITE);
                    devices.Add(LogType.LOG_AA_READ);
                    devices.Add(LogType.LOG_MC_USER_IN_BLOCK_ACK);
                    devices.Add(LogType.LOG_MC_UPDATE_TABLES);
                    devices.Add(LogType.LOG_MC_ADD_USER);
                    devices.Add(LogType.LOG_MC_DEL_USER);
                    devices.Add(LogType.LOG_MC_ADD_USER_FROM_SCAN);
                    devices.Add(LogType.LOG_MC_BLOCK_USER);
                    devices.Add(LogType.LOG_MC_UNBLOCK_USER);
                    devices.Add(LogType.LOG_MC_BLOCK_USER_ACK);
                    devices.Add(LogType.LOG_MC_UNBLOCK_USER_ACK);
                    devices.Add(LogType.LOG_MC_GET_ITEMS_COUNT);
                    devices.Add(LogType.LOG_MC_READ_ALL_ITEMS);
                    devices.Add(LogType.LOG_MC_READ_LAST_ITEMS_INTERVAL);
                    devices.Add(LogType.LOG_MC_UPDATE_ALL_DEVICES);
                    devices.Add(LogType.LOG_MC_SET_ALARM_INPYT);
                    devices.Add(LogType.LOG_MC_GET_ITEM);
                    devices.Add(LogType.LOG_MC_RESET_PARAMS);
                    devices.Add(LogType.LOG_MC_UPDATE_TABLES_PARTIAL);
                    devices.Add(LogType.LOG_MC_START_MASTER_PARTIAL_UPDATE);
                    devices.Add(LogType.LOG_MC_START_MASTER_FULL_UPDATE);
                    devices.Add(LogType.LOG_VC_WAIT);
                    devices.Add(LogType.LOG_VC_GET_STREAM_INFO_ERROR);
                    devices.Add(LogType.LOG_MC_GET_MESSAGE_COUNT);
                    devices.Add(LogType.LOG_MC_READ_ALL_MESSAGES);
                    devices.Add(LogType.LOG_MC_READ_MASSAGES_BY_INTERVAL);
                    devices.Add(LogType.LOG_VC_ALARM_IN);
                    devices.Add(LogType.LOG_VC_ALARM_OUT);
                    devices.Add(LogType.LOG_MC_FTP_SYNC);
                    devices.Add(LogType.LOG_MC_FIRMWARE_UPGRADED);
                    devices.Add(LogType.LOG_MC_FIRMWARE_UPGRADED_ERROR);
                }
                return devices;
            }
        }
        /// <summary>
        /// Video group of snapshot, recording start and stop, and RP download and download error.
        /// </summary>
        public static List<LogType> Video
        {
            get
            {
                if (video.Count == 0)
                {
                    video.Add(LogType.LOG_VC_SNAP);
                    video.Add(LogType.LOG_VC_REC_START);
                    video.Add(LogType.LOG_VC_REC_STOP);
                    video.Add(LogType.LOG_RP_DOWNLOAD);
                    video.Add(LogType.LOG_RP_DOWNLOAD_ERROR);
                }
                return video;
            }
        }
        /// <summary>
        /// Service group of the LOG_SC_SERVISE_* start, stop, restart and kill events and the
        /// LOG_SV run and forced exit events.
        /// </summary>
        public static List<LogType> Service
        {
            get
            {
                if (service.Count == 0)
                {
                    service.Add(LogType.LOG_SC_SERVISE_START);
                    service.Add(LogType.LOG_SC_SERVISE_STOP);
                    service.Add(LogType.LOG_SC_SERVISE_RESTART);
                    service.Add(LogType.LOG_SC_SERVISE_KILL);
                    service.Add(LogType.LOG_SV_RUN);
                    service.Add(LogType.LOG_SV_FORCE_EXIT);
                }
                return service;
            }
        }
        /// <summary>
        /// Users and cards group for user, card, access, fingerprint, face, RFID and encoding
        /// events. It contains LOG_AC_ACCESS_GRANTED and LOG_AC_ACCESS_DENIED, the two types
        /// ACLog.PossibleLogTypesList returns.
        /// </summary>
        public static List<LogType> UsersAndCards
        {
            get
            {
                if (usersAndCards.Count == 0)
                {
                    usersAndCards.Add(LogType.LOG_UR_ADD_NEW);
                    usersAndCards.Add(LogType.LOG_UR_DELETED);
                    usersAndCards.Add(LogType.LOG_UR_MODIFIED);
                    usersAndCards.Add(LogType.LOG_UR_CODING);
                    usersAndCards.Add(LogType.LOG_UR_ACCEPT);
                    usersAndCards.Add(LogType.LOG_UR_REJECT);
                    usersAndCards.Add(LogType.LOG_CD_ADD_NEW);
                    usersAndCards.Add(LogType.LOG_CD_DELETED);
                    usersAndCards.Add(LogType.LOG_CD_BLOCKED_AP);
                    usersAndCards.Add(LogType.LOG_CD_BLOCKED_BANK);
                    usersAndCards.Add(LogType.LOG_AC_ACCESS_GRANTED);
                    usersAndCards.Add(LogType.LOG_AC_ACCESS_DENIED);
                    usersAndCards.Add(LogType.LOG_CD_MODIFIED);
                    usersAndCards.Add(LogType.LOG_CD_EXPIRED);
                    usersAndCards.Add(LogType.LOG_CD_BLOCKED_SYSTEM_OP);
                    usersAndCards.Add(LogType.LOG_CD_BLOCKED_SYSTEM_SERVER);
                    usersAndCards.Add(LogType.LOG_AC_CARD_STATE_SERVER);
                    usersAndCards.Add(LogType.LOG_AC_CARD_STATE_AP);
                    usersAndCards.Add(LogType.LOG_AC_ANTI_PASSBACK);
                    usersAndCards.Add(LogType.LOG_AC_DOOR_FORCED_OPEN);
                    usersAndCards.Add(LogType.LOG_US_ADD_NEW_ACCESS_GROUP);
                    usersAndCards.Add(LogType.LOG_UR_ASSIGN_CARD);
                    usersAndCards.Add(LogType.LOG_UR_CHANGE_PASSWORD);
                    usersAndCards.Add(LogType.LOG_US_ADD_FINGERPRINT);
                    usersAndCards.Add(LogType.LOG_FL_NEW);
                    usersAndCards.Add(LogType.LOG_CD_ADD_TO_ACCESS_GROUP);
                    usersAndCards.Add(LogType.LOG_FL_MATCH);
                    usersAndCards.Add(LogType.LOG_FL_DELETE_TEMPLATE);
                    usersAndCards.Add(LogType.LOG_CD_ADD_DEVICE_ACCESS);
                    usersAndCards.Add(LogType.LOG_CD_ADD_BP);
                    usersAndCards.Add(LogType.LOG_CD_REMOVED_FROM_ACCESS_GROUP);
                    usersAndCards.Add(LogType.LOG_CD_UPDATE_DEVICE_ACCESS);
                    usersAndCards.Add(LogType.LOG_CD_REMOVE_BP);
                    usersAndCards.Add(LogType.LOG_CD_REMOVE_FROM_ALL_ACCESS);
                    usersAndCards.Add(LogType.LOG_CD_REMOVE_DEVICE_ACCESS);
                    usersAndCards.Add(LogType.LOG_CD_UPDATE_BP);
                    usersAndCards.Add(LogType.LOG_CD_UPDATE_FROM_ACCESS_GROUP);
                    usersAndCards.Add(LogType.LOG_US_MATCH_FINGERPRINT);
                    usersAndCards.Add(LogType.LOG_DV_AC_OUTPUT);
                    usersAndCards.Add(LogType.LOG_UR_ADD_FACE);
                    usersAndCards.Add(LogType.LOG_UR_NEW_RFID);
                    usersAndCards.Add(LogType.LOG_DV_SEND_CARD_TO_OTHER_DEVICE);
                    usersAndCards.Add(LogType.LOG_UR_ENCODE_AA);
                    usersAndCards.Add(LogType.LOG_UR_ENCODE_OP);
                    usersAndCards.Add(LogType.LOG_UR_ENCODE_TIMEOUT);
                    usersAndCards.Add(LogType.LOG_UR_ENCODE_CANCEL);
                    usersAndCards.Add(LogType.LOG_UR_FLASH);
                    usersAndCards.Add(LogType.LOG_UR_UPDATE_FINGERPRINT);
                    usersAndCards.Add(LogType.LOG_UR_ADD_IDENTIFICATION_TYPE);
                    usersAndCards.Add(LogType.LOG_UR_UPDATE_IDENTIFICATION_TYPE);
                    usersAndCards.Add(LogType.LOG_CD_UPDATE_VAN);
                }
                return usersAndCards;
            }
        }
        /// <summary>
        /// Area group of arm, disarm, reset and part set. Its backing field is named zones.
        /// </summary>
        public static List<LogType> Areas
        {
            get
            {
                if (zones.Count == 0)
                {
                    zones.Add(LogType.LOG_AR_ARM);
                    zones.Add(LogType.LOG_AR_DISARM);
                    zones.Add(LogType.LOG_AR_RESET);
                    zones.Add(LogType.LOG_AR_PART_SET);
                }
                return zones;
            }
        }

        /// <summary>
        /// Every LogType that no group lists. The difference is taken from the groups as they are
        /// at that first read. Later edits to a group list do not update the cached result.
        /// </summary>
        public static List<LogType> OtherLogs
        {
            get
            {
                if (other.Count == 0)
                {
                    // The field is replaced by a newly built list rather than filled in place. If
                    // that list comes back empty because every type is grouped, the Count check
                    // passes again and the difference is recomputed on every read.
                    other = GetLogsWithoutExcepted();
                }
                return other;
            }
        }
        /// <summary>
        /// Every value of the LogType enum, read once and cached.
        /// </summary>
        public static List<LogType> AllLogs
        {
            get
            {
                if (all.Count == 0)
                {
                    // Enum.GetValues returns the values sorted by their underlying numeric value.
                    // OfType turns the untyped Array into LogType items for ToList.
                    all = System.Enum.GetValues(typeof(LogType)).OfType<LogType>().ToList();
                }
                return all;
            }
        }

        /// <summary>
        /// Computes AllLogs minus the concatenation of all fourteen groups. Reading each group
        /// property here also triggers that group's first-time fill. The method builds a new list
        /// on every call and does not update the OtherLogs cache itself.
        /// </summary>
        public static List<LogType> GetLogsWithoutExcepted()
        {
            // Works on a copy of the cached AllLogs list.
            List<LogType> all = new List<LogType>(AllLogs);
            // Groups are concatenated without removing overlaps. Duplicates such as
            // LOG_DV_FAILURE, present in both AlarmLogs and Errors, do no harm because Except
            // treats the second sequence as a set.
            List<LogType> expectedLogs = new List<LogType>();
            expectedLogs.AddRange(AlarmLogs);
            expectedLogs.AddRange(Violations);
            expectedLogs.AddRange(Sabotages);
            expectedLogs.AddRange(Damages);
            expectedLogs.AddRange(Operations);
            expectedLogs.AddRange(Errors);
            expectedLogs.AddRange(Operators);
            expectedLogs.AddRange(VirtualZones);
            expectedLogs.AddRange(Application);
            expectedLogs.AddRange(Devices);
            expectedLogs.AddRange(Service);
            expectedLogs.AddRange(Video);
            expectedLogs.AddRange(UsersAndCards);
            expectedLogs.AddRange(Areas);
            // Except returns the distinct items of the first sequence, in their original order,
            // that are absent from the second. For example, with enum values A, B, C, D and
            // grouped types C and A, the result is B, D.
            return all.Except(expectedLogs, new LogTypeComparer()).ToList();
        }

        /// <summary>
        /// Caches for AllLogs and OtherLogs. OtherLogs swaps its list for a new one, so its initial
        /// empty list only marks the unfilled state.
        /// </summary>
        private static List<LogType> all = new List<LogType>();
        private static List<LogType> other = new List<LogType>();

        /// <summary>
        /// Backing lists for the groups, each empty until its property is first read. The field
        /// zones backs Areas.
        /// </summary>
        private static List<LogType> alarms = new List<LogType>();
        private static List<LogType> violations = new List<LogType>();
        private static List<LogType> sabotages = new List<LogType>();
        private static List<LogType> damages = new List<LogType>();
        private static List<LogType> operations = new List<LogType>();
        private static List<LogType> errors = new List<LogType>();
        private static List<LogType> operators = new List<LogType>();
        private static List<LogType> virtualZones = new List<LogType>();
        private static List<LogType> application = new List<LogType>();
        private static List<LogType> devices = new List<LogType>();
        private static List<LogType> service = new List<LogType>();
        private static List<LogType> video = new List<LogType>();
        private static List<LogType> usersAndCards = new List<LogType>();
        private static List<LogType> zones = new List<LogType>();
    }
    #endregion

    #region Log Constant
    /// <summary>
    /// String constants shared by the log writing code.
    /// </summary>
    public class WriterLogConstant
    {
        /// <summary>
        /// DateTime format string with a four-digit year, two-digit month and two-digit day joined
        /// by underscores. Names built from it sort in date order when compared as text.
        /// </summary>
        public const string fileNameFormat = "yyyy_MM_dd";
        /// <summary>
        /// Fixed literal written in the form of an empty XML element.
        /// </summary>
        public const string evSeparator = "<separator/>";
    }
    #endregion;

    #region VirtualVariableLog

    /// <summary>
    /// Log recording a change to, or the deletion of, a virtual variable identified by VariableId.
    /// </summary>
    [Serializable]
    public class VirtualVariableLog : Log
    {
        /// <summary>
        /// Leaves every property at its default, with no variable lookup.
        /// </summary>
        public VirtualVariableLog()
        {
        }
        /// <summary>
        /// Deletion form, built from the id alone. It looks the name up twice, once for the base
        /// description and once for VariableName. As the value it stores the text
        /// dictionary.Instance holds under the key Unknown. DateTime.Now goes to the base
        /// constructor.
        /// </summary>
        public VirtualVariableLog(long variableId) :
            base(LogType.LOG_MV_DEL, GetVariableName(variableId), DateTime.Now)
        {
            VariableId = variableId;
            VariableName = GetVariableName(variableId);
            VariableValue = dictionary.Instance["Unknown"];
        }
        /// <summary>
        /// Value change form. The base description is the name and value joined by a colon and a
        /// space, so name Level with value 3 gives Level: 3. No lookup is made, so VariableName is
        /// whatever the caller passes.
        /// </summary>
        public VirtualVariableLog(long variableId, string variableName, string variableValue) :
            base(LogType.LOG_MV_CHANGE_VALUE, variableName + ": " + variableValue, DateTime.Now)
        {
            VariableId = variableId;
            VariableName = variableName;
            VariableValue = variableValue;
        }

        /// <summary>
        /// Returns the name of the first item in Variables.Instance.Items whose Id matches. When
        /// nothing matches, or the match has a null Name, it returns a single hyphen.
        /// </summary>
        private static string GetVariableName(long id)
        {
            return Variables.Instance.Items.FirstOrDefault(v => v.Id == id)?.Name ?? "-";
        }

        public long VariableId { get; set; }

        public string VariableName { get; set; }

        public string VariableValue { get; set; }

        /// <summary>
        /// Returns VariableName instead of the base Name, so a deletion log shows the looked-up
        /// name or the hyphen.
        /// </summary>
        public override string Name
        {
            get { return VariableName; }
        }
        /// <summary>
        /// The two types the constructors use, in a new array on every read.
        /// </summary>
        public static LogType[] PossibleLogTypesList
        {
            get
            {
                return new LogType[] { LogType.LOG_MV_CHANGE_VALUE, LogType.LOG_MV_DEL };
            }
        }
    }

    #endregion VirtualVariableLog
}
