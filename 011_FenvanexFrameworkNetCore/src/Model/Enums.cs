/*
 * Collects the framework's shared enumerations and the ServiceError type that services return to
 * describe a failure. ErrorCode carries explicit numbers so that an integer result code can be
 * mapped straight onto it by FromSqlResult. CounterInitialisationModeValues pairs each counter
 * reset mode with a French label for display.
 */
using System;
using System.Collections.Generic;

using Fenvanex.Framework.Net.Core.Extensions;

namespace Fenvanex.Framework.Net.Core.Model
{
    public static class Enums
    {
        public enum AuthenticationStatus
        {
            Success,
            UnknonwUser,
            MultipleUsers,
            IncorrectPassword,
            UserInactive,
            UserLocked,
            UnknonwError,
            PasswordChangeRequired
        };

        /// <summary>
        /// Codes d'erreurs selon contexte d'exécution
        /// </summary>
        public enum ErrorCode
        {
            /// <summary>
            /// The numbers are not in declaration order and are what FromSqlResult matches against,
            /// so changing one changes how incoming result codes map.
            /// </summary>
            Success = 0,
            Unknown = 1,
            Exception = 5,
            Authentication = 4,
            AccessDenied = 8,
            UserUnauthorized = 102,
            UserNoProfile = 103,
            AccountLocked = 104,
            SqlException = 2,
            Validator = 3,
            DataConcurrency = 201,
            CheckForUpdate = 6,
            FileManagerException = 7,
        };

        /// <summary>
        /// Explicit values 0 to 4; the label list below follows the same order.
        /// </summary>
        public enum CounterInitialisationMode : int
        {
            Never = 0,
            Year = 1,
            Month = 2,
            FiscalYearStart = 3,
            FiscalYearEnd = 4
        }

        public enum DeleteResult : int
        {
            Deleted = 0,
            Deactivated = 1,
            Failed = 2,
            NotFound = 3
        }

        /// <summary>
        /// Builds a new list on every read, one entry per mode in enum order, so no instance is
        /// shared between callers.
        /// </summary>
        public static IReadOnlyList<Tuple<CounterInitialisationMode, string>> CounterInitialisationModeValues
        {
            get
            {
                List<Tuple<CounterInitialisationMode, string>> codes = new()
                {
                    new Tuple<CounterInitialisationMode, string>(CounterInitialisationMode.Never, "jamais"),
                    new Tuple<CounterInitialisationMode, string>(CounterInitialisationMode.Year, "tous les ans"),
                    new Tuple<CounterInitialisationMode, string>(CounterInitialisationMode.Month, "tous les mois"),
                    new Tuple<CounterInitialisationMode, string>(CounterInitialisationMode.FiscalYearStart, "au début de l'exercice"),
                    new Tuple<CounterInitialisationMode, string>(CounterInitialisationMode.FiscalYearEnd, "à la fin de l'exercice")
                };

                return codes;
            }
        }
    }

    /// <summary>
    /// Erreur structurée renvoyée par les services.
    /// Inclut un code d'erreur technique (SqlResultCode) et un message descriptif.
    /// </summary>
    public class ServiceError
    {
        public Enums.ErrorCode Code { get; set; }
        /// <summary>
        /// Defaults to empty so a ServiceError built with the parameterless constructor never has a
        /// null Message.
        /// </summary>
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// Code keeps the enum default, 0, which is Success.
        /// </summary>
        public ServiceError() { }

        public ServiceError(Enums.ErrorCode code, string? customMessage = null)
        {
            Code = code;
            // Récupère la description en français depuis l'attribut [Description]
            Message = customMessage ?? code.GetDescription();
        }

        /// <summary>
        /// Crée une ServiceError depuis un code SQL_RESULT_CODE ou une erreur SQL.
        /// </summary>
        public static ServiceError FromSqlResult(int sqlResultCode, string? details = null)
        {
            // Any integer defined in ErrorCode maps to that member, for example 201 gives
            // DataConcurrency; an undefined one such as 999 falls back to SqlException.
            var code = Enum.IsDefined(typeof(Enums.ErrorCode), sqlResultCode)
                ? (Enums.ErrorCode)sqlResultCode
                : Enums.ErrorCode.SqlException;
            // details, when given, replaces the enum description as the message.
            return new ServiceError(code, details);
        }

        /// <summary>
        /// For example "[Validator] message text".
        /// </summary>
        public override string ToString() => $"[{Code}] {Message}";
    }
}
