/*
 * Holds process-wide settings and flags in one shared object. The static readonly field creates it
 * once and the private constructor blocks other instances, so every caller reads and writes the
 * same values through Instance. Setters do no validation.
 */
using System.Collections.Generic;
using static TrackIS.SharedMethods.Domain.ServiceSettings;

namespace TrackIS.SharedMethods
{
    public class CommonVariables
    {
        /// <summary>
        /// The CLR runs this static initializer once per type, so Instance never returns null or a
        /// second object.
        /// </summary>
        private static readonly CommonVariables instance = new CommonVariables();

        private CommonVariables()
        {
        }

        public static CommonVariables Instance
        {
            get
            {
                return instance;
            }
        }

        public string ProgramVersion { get; set; }

        public string ConnectionString { get; set; }

        public int ServicePort { get; set; }
        public string ServiceIP { get; set; }

        public bool RunInProduction { get; set; } //setting this to false overrides any sensitive production control

        public int ActiveLicences { get; set; }

        public string AggregatorHostName { get; set; }

        /// <summary>
        /// Backing field for AutomaticProcessStart, which reads and writes it directly.
        /// </summary>
        private bool automaticProcessStart;

        public bool AutomaticProcessStart
        {
            get { return automaticProcessStart; }
            set { automaticProcessStart = value; }
        }


        public TrackIS.SharedMethods.Domain.ServiceSettings.BRISALIO_KTL_Settings TPVKTLSettings { get; set; }
        public TrackIS.SharedMethods.Domain.ServiceSettings.SAP_Settings SAPSettings { get; set; }

        public TrackIS.SharedMethods.Domain.ServiceSettings.Swagger_Settings SwaggerSettings { get; set; }

        public bool LogClientMessages { get; set; }

        /// <summary>
        /// Plugin ids whose output may run only once at a time (process_single_execution).
        /// </summary>
        public Dictionary<int, int> AllExclusivePluginIDFrameworkThreads { get; } = new Dictionary<int, int>();
    }

}
