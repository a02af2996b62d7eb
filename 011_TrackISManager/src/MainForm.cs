/*
 * Main MDI ribbon window of the manager. It reaches an aggregator service with HTTP GET calls to
 * "/TrackIS_Service/..." on the address in managerSettings, and hosts its own OWIN REST endpoint
 * at the IP and port that service assigns. On Shown, InitAggregatorConnection keeps showing a
 * settings dialog until the service answers or the user cancels. It then fetches the SQL
 * connection string that later database reads and the Serilog sink use through
 * CommonVariables.Instance. Starting the process compares the number of active read points with
 * the licence count, starts the REST host and the aggregator, then reads the state again to
 * confirm. Static event delegates, subscribed in the constructor, carry pulses, state, messages
 * and statistics into the status bar and child windows.
 */
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraBars.Ribbon;
using Newtonsoft.Json;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.MSSqlServer;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using TrackIS.DataModel;
using TrackIS.Manager.CustomEventArgs;
using TrackIS.Manager.Domain;
using TrackIS.Manager.SubForms;
using TrackIS.SharedMethods;

namespace TrackIS.Manager
{
    public partial class MainForm : RibbonForm
    {
        #region Internal class variables

        /// <summary>
        /// The ManagerSettings instance only loads the persisted aggregator IP and port.
        /// managerSettings holds the last loaded values, and every aggregator URL below is built
        /// from them.
        /// </summary>
        private TrackIS.Manager.Domain.ManagerSettings settings = new Domain.ManagerSettings();
        /// <summary>
        /// One reference per child window. Each button handler reuses the instance while it is
        /// still an MDI child, so at most one of each kind is open at a time.
        /// </summary>
        private ReadPointConfiguration settingsMDI;
        private InputEventConfiguration inputEventConfiguration;
        private OutputEventConfiguration outputEventConfiguration;

        private AggregatorActivityControlPanel aggregatorActivityControlPanel;
        private RfidConfiguration rfidConfiguration;
        public Domain.ManagerSettings.Settings managerSettings;
        private LicenceManager licenceManager;
        private DiagnosticWindow diagnosticWindow;
        private DirectConnectToReaderForm directConnectToReaderForm;
        private MobileMenuSettings mobileSettings;
        private MobileSettings mobileDeviceSettings;

        /// <summary>
        /// IP and port returned by GetDesignatedWCFPort. StartRESTWebApi binds the local REST host
        /// there, and RequestClientDisconnect sends it back to the aggregator. It stays null until
        /// a ConnectToAggregatorService call gets a 200 response.
        /// </summary>
        private TrackIS.SharedMethods.WCFIPAndPort designatedSocketSettings;        
        public System.ServiceModel.ServiceHost serviceHost = null;
        
        /// <summary>
        /// Latest hit statistics keyed by read point id. It is locked while updated, and the whole
        /// dictionary is handed to the activity panel.
        /// </summary>
        private Dictionary<int, Domain.HitStatistics> hitStatistics = new Dictionary<int, Domain.HitStatistics>();
        /// <summary>
        /// Handle of the running OWIN host. StartRESTWebApi disposes it before starting a new one,
        /// so only one listener from this form is active at a time.
        /// </summary>
        private IDisposable serverDisposable;
        
        /// <summary>
        /// A single HttpClient shared by every aggregator call in this form.
        /// </summary>
        private HttpClient httpClient = new HttpClient();
        /// <summary>
        /// Last state read from the aggregator. ResetManagerState and the terminated-service branch
        /// replace it with an empty AggregatorState.
        /// </summary>
        private TrackIS.SharedMethods.AggregatorState aggregatorState;
        /// <summary>
        /// Recreated for each licence or read point read, with its connection string overwritten by
        /// the one obtained from the aggregator.
        /// </summary>
        private TrackIS_Entities _dbContext;

        #endregion

        #region Window event invokers and handlers

        /// <summary>
        /// Static delegates, so code without a reference to this form can raise them; the
        /// constructor adds this instance's handlers. The handlers set control properties directly,
        /// so WinForms requires them to be raised on the UI thread.
        /// </summary>
        public static EventHandler<PulseEventArgs> PulseReceived;
        public static EventHandler<AggregatorStateEventArgs> AggregatorStateReceived;
        public static EventHandler<AggregatorMessageEventArgs> AggregatorMessageReceived;
        public static EventHandler<AggregatorHitStatsEventArgs> AggregatorHitStatsReceived;
        public static EventHandler<AggregatorReaderStateEventArgs> AggregatorReaderStateRecieved;
        public static EventHandler<DiagnosticReaderStateEventArgs> DiagnosticReaderStateRecieved;
        public static EventHandler<AggregatorReaderGPIStateEventArgs> AggregatorGPIStatusReceived;
        public static EventHandler<int> SetLicenceCount;
        #endregion

        #region Constructor

        /// <summary>
        /// Builds the title from the assembly version and the assembly file's last write date, then
        /// stores it in ProgramVersion. ProgramVersion later tags log entries and gates the Serilog
        /// setup in btnStartProcess_ItemClick.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();

            string thisversion = string.Format("TrackIS Manager v.{0} Build date: {1}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(), System.IO.File.GetLastWriteTime(System.Reflection.Assembly.GetExecutingAssembly().Location).ToShortDateString());
            this.Text = thisversion;
            CommonVariables.Instance.ProgramVersion = thisversion;
            PulseReceived += Event_PulseReceived;
            AggregatorStateReceived += Event_AggragatorStateReceived;
            AggregatorMessageReceived += Event_AggragatorMessageReceived;
            AggregatorHitStatsReceived += Event_AggragatorHitStatisticReceived;
            AggregatorReaderStateRecieved += Event_AggregatorReaderStateRecieved;
            DiagnosticReaderStateRecieved += Event_DiagnosticReaderStateRecieved;
            AggregatorGPIStatusReceived += Event_AggregatorGPIStatusReceived;
            SetLicenceCount += Event_SetLicenceCount;
        }

        #endregion

        #region Event handlers definition

        /// <summary>
        /// Before the first click, or after the window was closed and removed from MdiChildren,
        /// Contains is false and a new maximized child is created. Otherwise the existing one is
        /// shown and brought to the front. The other window buttons follow the same pattern.
        /// </summary>
        private void barButtonItemEditReadPoints_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!this.MdiChildren.Contains(settingsMDI))
            {
                settingsMDI = new ReadPointConfiguration();
                settingsMDI.MdiParent = this;
                settingsMDI.WindowState = FormWindowState.Maximized;
                settingsMDI.Show();
            }
            else
            {
                settingsMDI.Show();
                settingsMDI.Activate();
            }
        }

        private void barButtonItemConfigureInputEvents_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!this.MdiChildren.Contains(inputEventConfiguration))
            {
                inputEventConfiguration = new InputEventConfiguration();
                inputEventConfiguration.MdiParent = this;
                inputEventConfiguration.WindowState = FormWindowState.Maximized;
                inputEventConfiguration.Show();
            }
            else
            {
                inputEventConfiguration.Show();
                inputEventConfiguration.Activate();
            }
        }

        private void barButtonItemConfigureOutputEvents_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!this.MdiChildren.Contains(outputEventConfiguration))
            {
                outputEventConfiguration = new OutputEventConfiguration();
                outputEventConfiguration.MdiParent = this;
                outputEventConfiguration.WindowState = FormWindowState.Maximized;
                outputEventConfiguration.Show();
            }
            else
            {
                outputEventConfiguration.Show();
                outputEventConfiguration.Activate();
            }
        }


        /// <summary>
        /// The licence manager opens only when the password dialog returns OK; any other result
        /// does nothing.
        /// </summary>
        private void btnAdminAccess_ItemClick(object sender, ItemClickEventArgs e)
        {
            PasswordInput passwordInput = new PasswordInput(); ;
            if(passwordInput.ShowDialog() == DialogResult.OK)
            {
                if (!this.MdiChildren.Contains(licenceManager))
                {
                    licenceManager = new LicenceManager();
                    licenceManager.MdiParent = this;
                    licenceManager.WindowState = FormWindowState.Maximized;
                    licenceManager.Show();
                }
                else
                {
                    licenceManager.Show();
                    licenceManager.Activate();
                }
            }
        }

        #endregion

        /// <summary>
        /// The Process page shows only the activity panel. Every other page shows all children,
        /// including the panel, and then hides the panel again, so the hide must come after the
        /// show loop.
        /// </summary>
        private void TrackISRibbonControl_SelectedPageChanged(object sender, EventArgs e)
        {
            // Assumes the event comes from a RibbonControl; the cast result is used without a null
            // check.
            RibbonControl ribbonControl = sender as RibbonControl;
            if (ribbonControl.SelectedPage == this.ribbonPageProcessControl)
            {
                foreach (Form childForm in this.MdiChildren)
                {
                    childForm.Hide();
                }
                if(aggregatorActivityControlPanel != null)
                {
                    aggregatorActivityControlPanel.Show();
                    aggregatorActivityControlPanel.Activate();
                }
               

            }
            else if (ribbonControl.SelectedPage != this.ribbonPageProcessControl)
            {
                foreach (Form childForm in this.MdiChildren)
                {
                    childForm.Show();
                }

                if (aggregatorActivityControlPanel != null)
                {
                    aggregatorActivityControlPanel.Hide();
                }

            }
        }

        /// <summary>
        /// Start flow: open the activity panel, (re)connect to the aggregator, check licences,
        /// configure SQL logging, start the REST host, start the aggregator, then re-read its state
        /// and undo the start if the prestart check or reader connections failed.
        /// </summary>
        private async void btnStartProcess_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Prporeka ali so nastavitve v okviru veljavnosti licence, če niso se izpiše opozorila

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                #region Activate aggregator state panel

                // The panel is created on the first start. On later starts its earlier messages
                // are cleared before new ones are appended.
                if (!this.MdiChildren.Contains(aggregatorActivityControlPanel))
                {
                    aggregatorActivityControlPanel = new AggregatorActivityControlPanel();
                    aggregatorActivityControlPanel.MdiParent = this;
                    aggregatorActivityControlPanel.WindowState = FormWindowState.Maximized;
                    aggregatorActivityControlPanel.Show();
                }
                else
                {
                    aggregatorActivityControlPanel.ClearAggregatorMessages();
                    aggregatorActivityControlPanel.Show();
                    aggregatorActivityControlPanel.Activate();
                }

                #endregion

                // Both flags default to true. If InitAggregatorConnection fails, which happens
                // when the user cancelled the settings dialog, the licence check is skipped, and
                // the else branch below shows nothing.
                bool initSuccess = true;
                int activeReadPointsCount = 0;
                bool checkLicenceSuccess = true;

                initSuccess = await InitAggregatorConnection();

                if (initSuccess)
                {
                    // Example: three enabled readers with two read points each give 6; with
                    // ActiveLicences at 4, 6 > 4 fails the check, and the message below reports 6
                    // active and 4 licensed.
                    activeReadPointsCount = GetActiveReadPointsCount();
                    if (activeReadPointsCount > CommonVariables.Instance.ActiveLicences)
                    {
                        checkLicenceSuccess = false;
                    }
                }
                // Non-short-circuit & on two bools already computed; the result equals &&.
                if (initSuccess & checkLicenceSuccess)
                {
                    // The global logger is rebuilt on every start. It writes to the "system_log"
                    // table in the aggregator-supplied database and creates the table when
                    // missing; the Properties and MessageTemplate columns are removed from the
                    // stored set.
                    if (!String.IsNullOrEmpty(CommonVariables.Instance.ProgramVersion))
                    {
                        ColumnOptions columnOptions = new ColumnOptions();

                        // Remove Properties and MessageTemplate columns
                        columnOptions.Store.Remove(StandardColumn.Properties);
                        columnOptions.Store.Remove(StandardColumn.MessageTemplate);

                        Log.Logger = new LoggerConfiguration()
                             .WriteTo.MSSqlServer(
                                connectionString: CommonVariables.Instance.ConnectionString,
                                sinkOptions: new MSSqlServerSinkOptions() { 
                                    TableName = "system_log", 
                                    AutoCreateSqlTable = true 
                                    }, 
                                columnOptions: columnOptions
                            ).CreateLogger();
                    }

                    // The local REST host is (re)started before the aggregator state is read and
                    // the process is started.
                    StartRESTWebApi();

                    aggregatorState = await GetAggregatorState();

                    // Not running: start it. Already running: skip the start, show the current
                    // state in a dialog and put the buttons in the running position.
                    if (!aggregatorState.isRunning)
                    {
                        aggregatorActivityControlPanel.AppendAggregatorMessage((aggregatorState.prestartCheckSuccessul == true) ? "Pre-start preverjanje uspelo" : "Pre-start preverjanje spodletelo");

                        bool success = await StartProcess();

                        // Buttons follow the StartProcess result first; the branch after the
                        // second state read sets them again.
                        btnStartProcess.Enabled = !success;
                        btnStopProcess.Enabled = success;

                        aggregatorActivityControlPanel.AppendAggregatorMessage((aggregatorState.isRunning == true) ? "Proces teče" : "Proces ustavljen");
                        aggregatorActivityControlPanel.AppendAggregatorMessage((success == true) ? "Zagon procesa uspel" : "Zagon processa spodletel");

                        aggregatorActivityControlPanel.FillLueReadPoints();

                        // State is read again after starting because prestart results and reader
                        // connection errors are known only now. Either one stops the process again
                        // through ResetManagerState before the dialog shows that state.
                        aggregatorState = await GetAggregatorState();
                        if (
                            aggregatorState.prestartCheckSuccessul == false
                            || !aggregatorState.RFIDReadersConnectErrorsString.IsNullOrEmpty()
                        )
                        {
                            // Kept in a local because ResetManagerState replaces aggregatorState
                            // with an empty object, while the dialog must show the failed state.
                            AggregatorState failedState = aggregatorState;
                            ResetManagerState();
                            StateMessageForm robotPrestartCheckForm = new StateMessageForm(failedState);
                            robotPrestartCheckForm.ShowDialog();
                        }
                        else
                        {
                            btnStartProcess.Enabled = false;
                            btnStopProcess.Enabled = true;
                        }
                    }
                    else
                    {
                        // State is re-read and always shown in a dialog when the aggregator was
                        // already running.
                        aggregatorState = await GetAggregatorState();
                        aggregatorActivityControlPanel.AppendAggregatorMessage((aggregatorState.isRunning == true) ? "Proces teče" : "Proces ustavljen");

                        StateMessageForm robotPrestartCheckForm = new StateMessageForm(aggregatorState);
                        robotPrestartCheckForm.ShowDialog();

                        btnStartProcess.Enabled = false;
                        btnStopProcess.Enabled = true;
                    }
                }
                else
                {
                    // Only a failed licence check produces a message here, and it is also logged
                    // at Fatal level.
                    if (!checkLicenceSuccess)
                    {
                        string message = String.Format("V uporabi je več bralnih točk kot jih je licenciranih.\r\n(Aktivnih je {0}, licenciranih pa {1} bralnih točk.)", activeReadPointsCount, CommonVariables.Instance.ActiveLicences);
                        System.Windows.Forms.MessageBox.Show(message);
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), new Exception(message), CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);
                    }
                }
            }
            catch (EndpointNotFoundException exEndpoint)
            {
                // Logged at Fatal, and the user is told the aggregator Windows service is
                // unavailable and should be started or the settings corrected.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), exEndpoint, CommonVariables.Instance.ProgramVersion , LogEventLevel.Fatal);
                System.Windows.Forms.MessageBox.Show("QUANEVEL TrackIS Agregator podatkov (Windows Service) ni na voljo.\r\nProsim poženite servis oz. popravite nastavitve aplikacije");
            }
            catch (Exception exNapaka)
            {
                // Any other failure is logged at Fatal and shown with the exception message.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), exNapaka, CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);
                System.Windows.Forms.MessageBox.Show(string.Format("Splošna napaka pri zagonu (glej ): {0}", exNapaka.Message));
            }
            finally
            {
                // The wait cursor is reset on every exit path, including after exceptions.
                Cursor.Current = Cursors.Default;
            }
        }

        private void StartRESTWebApi()
        {            
            string url = $"http://{designatedSocketSettings.IP}:{designatedSocketSettings.Port}/";
            // Any previous host is disposed first so its listener is released before binding
            // again.
            if (serverDisposable != null) serverDisposable.Dispose();
            try
            {
                // WebApp.Start<WebApiStartup> configures the routes; the returned handle keeps the
                // host alive until it is disposed.
                serverDisposable = Microsoft.Owin.Hosting.WebApp.Start<WebApiStartup>(url);
            }
            catch(System.Reflection.TargetInvocationException exTargetInvocation)
            {
                // A TargetInvocationException is treated as missing URL rights. The URL is added
                // through NetAclChecker.AddAddress and the start is retried once; a second failure
                // is only logged.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), 
                    String.Format("REST host za aplikacijo nima dovolj pravic. Aplikacija poskuša dodati NETSH pravico za URL v ACL...Napaka:{0}", exTargetInvocation.Message),
                    CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal, exTargetInvocation);

                NetAclChecker.AddAddress(url);
                try
                {
                    serverDisposable = Microsoft.Owin.Hosting.WebApp.Start<WebApiStartup>(url);
                }
                catch(Exception ex)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), 
                        String.Format("Poizkus dodajanja v NET ACL ni uspel:{0}", ex.Message),
                        CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal, ex);
                }
            }
            catch(HttpListenerException exHttpListenerException)
            {
                // A listener failure, such as the address being unusable, is logged with the URL
                // and not retried.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), 
                    String.Format("Napaka pri zagonu WebApp strežnika na {0} Napaka:{1}", url, exHttpListenerException.Message),
                    CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal, exHttpListenerException);
            }
        }

        /// <summary>
        /// Counts the read points of enabled readers. Enabled readers are loaded into memory, then
        /// each reader's read_point collection is enumerated and the counter increases once per
        /// item, so the result is the sum of those collection sizes.
        /// </summary>
        private int GetActiveReadPointsCount()
        {
            _dbContext = new TrackIS_Entities();
            _dbContext.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;
            int activePoints = 0;
            _dbContext.reader.Where(r => r.enabled == true).ToList().ForEach(_reader => _reader.read_point.ToList().ForEach(_readPoint => activePoints++));
            return activePoints;
        }

        /// <summary>
        /// Stopping is done entirely through ResetManagerState.
        /// </summary>
        private void btnStopProcess_ItemClick(object sender, ItemClickEventArgs e)
        {
            ResetManagerState();
        }

        /// <summary>
        /// After a successful connection, the licence count is read from the first database_version
        /// row. When read_point_count is not null it is decrypted and the second ';'-separated
        /// field is parsed as an int; null gives 0. The count is then raised through
        /// SetLicenceCount and the REST host is started. If the user cancelled the connection
        /// dialog, the Process and Settings pages are hidden, leaving Diagnostics.
        /// </summary>
        private async void MainForm_Shown(object sender, EventArgs e)
        {
            if (await InitAggregatorConnection())
            {
                _dbContext = new TrackIS_Entities();
                _dbContext.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;
                _dbContext.database_version.Load();
                var encryptedCount = _dbContext.database_version.FirstOrDefault().read_point_count;

                if(encryptedCount != null)
                {
                    CommonVariables.Instance.ActiveLicences = Convert.ToInt32(encryptedCount.DecryptNumber().Split(';')[1]);
                }
                else
                {
                    CommonVariables.Instance.ActiveLicences = 0;
                }
                

                SetLicenceCount?.Invoke(this, Convert.ToInt32(CommonVariables.Instance.ActiveLicences));
                StartRESTWebApi();
            }
            else
            {
                ribbonPageProcessControl.Visible = false;
                ribbonPageSettings.Visible = false;
            }
        }

        #region Event receiving

        /// <summary>
        /// Updates the status bar caption and stores the count, so the caption and CommonVariables
        /// stay in step.
        /// </summary>
        private void Event_SetLicenceCount(object sender, int licCount)
        {
            this.barLicenceCount.Caption = "Active licences:" + licCount.ToString();
            CommonVariables.Instance.ActiveLicences = licCount;
        }


        /// <summary>
        /// A connection is attempted only when the IP passes ValidateIPv4 and the port is in
        /// 1..65533. Otherwise, or after a failed attempt, the loop shows InitialConfiguration with
        /// the current values. Cancel returns false; any other result reloads the settings and
        /// tries again. Example: a stored port of 0 skips the first attempt and the warning, and
        /// the dialog appears at once.
        /// </summary>
        private async Task<bool> InitAggregatorConnection()
        {           
            managerSettings = settings.LoadSettings();
            bool connectionSuccess = false;
            if (managerSettings.IP.ValidateIPv4() && managerSettings.port > 0 && managerSettings.port < 65534)
            {
                connectionSuccess = await ConnectToAggregatorService();
            }

            while (!connectionSuccess)
            {
                // The warning is shown only when the address looked valid but did not answer; an
                // invalid address goes straight to the dialog.
                if (managerSettings.IP.ValidateIPv4() && managerSettings.port > 0 && managerSettings.port < 65534)
                {
                    MessageBox.Show("Aggregator ni na voljo na izbranem naslovu. Prosimo nastavite pravilni naslov");
                }

                InitialConfiguration initialConfiguration = new InitialConfiguration(managerSettings.IP, managerSettings.port);

                // Pokaži okno z možnostjo zaprti aplikacije
                if (initialConfiguration.ShowDialog() == DialogResult.Cancel)
                {
                    return false;
                }
                else
                    managerSettings = settings.LoadSettings();

                connectionSuccess = await ConnectToAggregatorService();
            }
            // Reached only after a successful connection. The connection string feeds every later
            // database context and the SQL log sink, and is also saved to the application
            // settings.
            CommonVariables.Instance.ConnectionString = await GetSQLConnectionString();
            CommonVariables.Instance.AggregatorHostName = await GetAggregatorHostName();

            global::TrackIS.Manager.Properties.Settings.Default["TrackIS_ConnectionString"] = CommonVariables.Instance.ConnectionString;
            global::TrackIS.Manager.Properties.Settings.Default.Save();

            return connectionSuccess;
        }

        /// <summary>
        /// Opens the address dialog filled with the current values, or with null and 0 before
        /// settings were ever loaded. On OK it only reloads the settings and updates the caption;
        /// the next call that builds a URL uses the new address.
        /// </summary>
        private void btnAggregatorSettings_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (managerSettings != null)
            {
                InitialConfiguration initialConfiguration = new InitialConfiguration(managerSettings.IP, managerSettings.port);
                if (initialConfiguration.ShowDialog() == DialogResult.OK)
                {
                    managerSettings = settings.LoadSettings();
                    barStaticItemAggregatorIPAndPort.Caption = $"WCF Kontrola aggregator service-a na IP: {managerSettings.IP}, port {managerSettings.port})";
                }
            }
            else
            {
                InitialConfiguration initialConfiguration = new InitialConfiguration(null, 0);
                if (initialConfiguration.ShowDialog() == DialogResult.OK)
                {
                    managerSettings = settings.LoadSettings();
                    barStaticItemAggregatorIPAndPort.Caption = $"WCF Kontrola aggregator service-a na IP: {managerSettings.IP}, port {managerSettings.port})";
                }
            }
        }

#endregion

        /// <summary>
        /// Asks the aggregator to drop this client and closes serviceHost when set. Every exception
        /// is swallowed so closing the form is never blocked.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                RequestClientDisconnect();
                if (serviceHost != null)
                {
                    serviceHost.Close();
                }
            }
            catch { }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Resets the local state and calls StopProcess, ignoring its result. The finally block
        /// clears the panel statistics and sets the disconnected caption even when the stop request
        /// throws. The activity panel must already exist, which holds once a start has been
        /// attempted.
        /// </summary>
        private void ResetManagerState()
        {
            aggregatorState = new AggregatorState();
            btnStopProcess.Enabled = false;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                StopProcess();
            }
            catch { }
            finally
            {
                aggregatorActivityControlPanel.UpdateStatistics(new Dictionary<int, HitStatistics>());
                this.barStaticItemManagerIPAndPort.Caption = "Ni povezave";
                Cursor.Current = Cursors.Default;
            }
            btnStartProcess.Enabled = true;
        }


        /// <summary>
        /// Same single-instance window pattern as the read point editor.
        /// </summary>
        private void btnRFIDSettings_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!this.MdiChildren.Contains(rfidConfiguration))
            {
                rfidConfiguration = new RfidConfiguration();
                rfidConfiguration.MdiParent = this;
                rfidConfiguration.WindowState = FormWindowState.Maximized;
                rfidConfiguration.Show();
            }
            else
            {
                rfidConfiguration.Show();
                rfidConfiguration.Activate();
            }
        }

        /// <summary>
        /// Mirrors the pulse flag into the disabled status bar checkbox, which only displays it.
        /// </summary>
        private void Event_PulseReceived(object sender, PulseEventArgs e)
        {
            cbPulse.Checked = e.Pulse;
        }

        private void Event_AggragatorServiceStopped(object sender, EventArgs e)
        {
            ResetManagerState();
            MessageBox.Show("Povezava z aggregatorjem podatkov je prekinjena (Ustavil se je servis)");
        }

        /// <summary>
        /// Running but terminated: the state is cleared locally, buttons are reset and the user is
        /// warned, with no stop request sent. Running with reader connection errors: the state is
        /// shown in a dialog. Not running: a message is appended, the statistics are cleared and
        /// the buttons are reset; this branch requires the activity panel to exist.
        /// </summary>
        private void Event_AggragatorStateReceived(object sender, AggregatorStateEventArgs e)
        {
            if (e.aggregatorState.isRunning)
            {
                if (e.aggregatorState.isServiceTerminated)
                {
                    aggregatorState = new AggregatorState();
                    this.btnStopProcess.Enabled = false;
                    this.btnStartProcess.Enabled = true;
                    this.barStaticItemAggregatorIPAndPort.Caption = "Service ustavljen";
                    MessageBox.Show("TrackIS aggregator servis se je ustavil! Prosimo ponovno zaženite servis");
                }
                else if(!string.IsNullOrEmpty(e.aggregatorState.RFIDReadersConnectErrorsString))
                {
                    StateMessageForm s = new StateMessageForm(e.aggregatorState);
                    s.ShowDialog();
                }
            }
            else
            {
                aggregatorActivityControlPanel.AppendAggregatorMessage("Proces ustavljen.");
                this.btnStopProcess.Enabled = false;
                this.btnStartProcess.Enabled = true;
                aggregatorActivityControlPanel.UpdateStatistics(new Dictionary<int, HitStatistics>());
                this.barStaticItemManagerIPAndPort.Caption = "Ni povezave";
            }
        }

        /// <summary>
        /// Messages that arrive before the activity panel exists are dropped; otherwise they go to
        /// debug output and to the panel.
        /// </summary>
        private void Event_AggragatorMessageReceived(object sender, AggregatorMessageEventArgs e)
        {
            if (aggregatorActivityControlPanel != null)
            {
                Debug.WriteLine(e.message);
                aggregatorActivityControlPanel.AppendAggregatorMessage(e.message);
            }
        }

        /// <summary>
        /// Throttles error logging in the statistics handler. The first failure is logged; later
        /// ones only when the current second is a multiple of 5. The flag is set back to true after
        /// a successful panel update and in StartProcess. Example: a first failure at second 12 is
        /// logged, one at 13 is skipped, one at 15 is logged.
        /// </summary>
        private bool logFirstTimeException = true;

        /// <summary>
        /// Inserts or updates the entry for the read point id, then pushes the whole dictionary to
        /// the panel. A new entry gets an empty list when ResultOfAnalysis is null and leaves
        /// StaticTags unset. The update path copies ResultOfAnalysis as received, null included,
        /// and also copies StaticTags.
        /// </summary>
        private void Event_AggragatorHitStatisticReceived(object sender, AggregatorHitStatsEventArgs e)
        {
            try
            {
                // The lock serialises concurrent raisers, and the panel receives the same
                // dictionary instance while the lock is still held.
                lock (hitStatistics)
                {
                    if (!hitStatistics.ContainsKey(e.ReadPointId))
                    {
                        hitStatistics.Add(e.ReadPointId, new Domain.HitStatistics()
                        {
                            ReadPointId = e.ReadPointId,
                            ReadPointName = e.ReadPointName,
                            Count = e.Count,
                            ResultOfAnalysis = e.ResultOfAnalysis == null ? new List<TAGAnalyseResult>() : e.ResultOfAnalysis,
                            StaticTagsCount = e.StaticTagsCount,
                            IsTriggerSet = e.IsTriggerSet,
                            TimelineData = e.TimelineData,
                        });
                    }
                    else
                    {
                        hitStatistics[e.ReadPointId].ReadPointId = e.ReadPointId;
                        hitStatistics[e.ReadPointId].ReadPointName = e.ReadPointName;
                        hitStatistics[e.ReadPointId].Count = e.Count;
                        hitStatistics[e.ReadPointId].ResultOfAnalysis = e.ResultOfAnalysis;
                        hitStatistics[e.ReadPointId].StaticTagsCount = e.StaticTagsCount;
                        hitStatistics[e.ReadPointId].StaticTags = e.StaticTags;
                        hitStatistics[e.ReadPointId].IsTriggerSet = e.IsTriggerSet;
                        hitStatistics[e.ReadPointId].TimelineData = e.TimelineData;
                    }
                    if (aggregatorActivityControlPanel != null)
                    {
                        aggregatorActivityControlPanel.UpdateStatistics(hitStatistics);
                        logFirstTimeException = true;
                    }
                }
            }
            catch (Exception exNapaka)
            {
                // DateTime.Now.Second % 5 == 0 is true during seconds 0, 5, 10 and so on of each
                // minute.
                if (logFirstTimeException || DateTime.Now.Second % 5 == 0)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Napaka v Event_AggragatorHitStatisticReceived Napaka:{exNapaka.Message} StackTrace:{exNapaka.StackTrace}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal, exNapaka);
                }
                logFirstTimeException = false;
            }
        }

        /// <summary>
        /// Reader states are forwarded only once the activity panel exists.
        /// </summary>
        private void Event_AggregatorReaderStateRecieved(object sender, AggregatorReaderStateEventArgs e)
        {
            if(aggregatorActivityControlPanel != null)
            {
                aggregatorActivityControlPanel.UpdateReaderStates(e.readerState);
            }
        }

        /// <summary>
        /// Reader states for the diagnostic window are dropped until that window has been opened.
        /// </summary>
        private void Event_DiagnosticReaderStateRecieved(object sender, DiagnosticReaderStateEventArgs e)
        {
            if (this.diagnosticWindow != null)
            {
                diagnosticWindow.UpdateReaderStates(e.readerState);
            }
        }

        /// <summary>
        /// GPI port states are passed to the panel together with the reader IP they belong to.
        /// </summary>
        private void Event_AggregatorGPIStatusReceived(object sender, AggregatorReaderGPIStateEventArgs e)
        {
            if (aggregatorActivityControlPanel != null)
            {
                aggregatorActivityControlPanel.UpdateGPIReaderStates(e.ReaderIP, e.PortStates);
            }
        }

        #region Service status functions

        private async Task<bool> StopProcess()
        {
            HttpResponseMessage response = httpClient.GetAsync("http://" + managerSettings.IP + ":" + managerSettings.port.ToString() + "/TrackIS_Service/StopProcess").Result;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadAsAsync<bool>();
            }
            return false;
        }

        /// <summary>
        /// The body is read as a JSON-encoded string; the empty string returned on failure becomes
        /// the stored connection string.
        /// </summary>
        private async Task<string> GetSQLConnectionString()
        {
            HttpResponseMessage response = httpClient.GetAsync("http://" + managerSettings.IP + ":" + managerSettings.port.ToString() + "/TrackIS_Service/GetSQLConnectionString").Result;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadAsAsync<string>();
            }
            return "";
        }

        /// <summary>
        /// The host name is read as raw body text instead of being JSON-deserialized like the
        /// connection string.
        /// </summary>
        private async Task<string> GetAggregatorHostName()
        {
            HttpResponseMessage response = httpClient.GetAsync("http://" + managerSettings.IP + ":" + managerSettings.port.ToString() + "/TrackIS_Service/GetAggregatorHostName").Result;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadAsStringAsync();
            }
            return "";
        }

        /// <summary>
        /// Returns true only when CheckServiceAvailability gives 200 and a true body. On a 200, the
        /// designated socket is fetched before the body is read and both status captions are
        /// updated. Any exception, such as an unreachable host, returns false, which makes
        /// InitAggregatorConnection show its dialog.
        /// </summary>
        public async Task<bool> ConnectToAggregatorService()
        {            
            try
            {
                HttpResponseMessage response = httpClient.GetAsync("http://" + managerSettings.IP + ":" + managerSettings.port.ToString() + "/TrackIS_Service/CheckServiceAvailability").Result;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    this.designatedSocketSettings = await GetDesignatedWCFPort();
                    bool jsonString = await response.Content.ReadAsAsync<bool>();
                    if (jsonString)
                    {
                        barStaticItemAggregatorIPAndPort.Caption = $"RESTful Kontrola aggregator service-a na IP: {managerSettings.IP}, port: {managerSettings.port})";
                        barStaticItemManagerIPAndPort.Caption = $"Manager IP: {designatedSocketSettings.IP}, port: {designatedSocketSettings.Port})";
                    }
                    return jsonString;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Re-arms the statistics error logging, so the first failure after a start is always
        /// logged.
        /// </summary>
        private async Task<bool> StartProcess()
        {
            logFirstTimeException = true;
            
            HttpResponseMessage response = httpClient.GetAsync("http://" + managerSettings.IP + ":" + managerSettings.port.ToString() + "/TrackIS_Service/StartProcess").Result;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadAsAsync<bool>();
            }
            return false;
        }

        /// <summary>
        /// Does nothing until a designated socket is known. Otherwise it sends this manager's own
        /// URL in the clientIP query parameter and ignores the response.
        /// </summary>
        private void RequestClientDisconnect()
        {
            if (designatedSocketSettings != null)
            {
                string managerUrl = $"http://{managerSettings.IP}:{managerSettings.port.ToString()}";
                string clientUrl= $"http://{designatedSocketSettings.IP}:{designatedSocketSettings.Port.ToString()}";

                HttpResponseMessage response = httpClient.GetAsync(managerUrl + $"/TrackIS_Service/DisconenctClient?clientIP={clientUrl}").Result;
            }
        }

        /// <summary>
        /// The body is JSON-deserialized into AggregatorState; a non-200 status yields a new
        /// AggregatorState with its default values.
        /// </summary>
        private async Task<AggregatorState> GetAggregatorState()
        {
            HttpResponseMessage response = httpClient.GetAsync("http://" + managerSettings.IP + ":" + managerSettings.port.ToString() + "/TrackIS_Service/GetAggregatorState").Result;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                string jsonString = await response.Content.ReadAsStringAsync();
                AggregatorState state = JsonConvert.DeserializeObject<AggregatorState>(jsonString);
                return state;
            }
            return new AggregatorState();
        }

        /// <summary>
        /// A non-200 status returns a new WCFIPAndPort with default values, which StartRESTWebApi
        /// would then use to build its URL.
        /// </summary>
        private async Task<WCFIPAndPort> GetDesignatedWCFPort()
        {
            HttpResponseMessage response = httpClient.GetAsync("http://" + managerSettings.IP + ":" + managerSettings.port.ToString() + "/TrackIS_Service/GetDesignatedWCFPort").Result;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                string jsonString = await response.Content.ReadAsStringAsync();
                WCFIPAndPort ipPort = JsonConvert.DeserializeObject<WCFIPAndPort>(jsonString);
                return ipPort;
            }
            return new WCFIPAndPort();
        }

        #endregion

        /// <summary>
        /// Same single-instance window pattern for the mobile terminal menu actions.
        /// </summary>
        private void btnMobileMenuSettings_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!this.MdiChildren.Contains(mobileSettings))
            {
                mobileSettings = new MobileMenuSettings();
                mobileSettings.MdiParent = this;
                mobileSettings.WindowState = FormWindowState.Maximized;
                mobileSettings.Show();
            }
            else
            {
                mobileSettings.Show();
                mobileSettings.Activate();
            }
        }

        /// <summary>
        /// Same single-instance window pattern for the mobile device settings.
        /// </summary>
        private void btnMobileDeviceSettings_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!this.MdiChildren.Contains(mobileDeviceSettings))
            {
                mobileDeviceSettings = new MobileSettings();
                mobileDeviceSettings.MdiParent = this;
                mobileDeviceSettings.WindowState = FormWindowState.Maximized;
                mobileDeviceSettings.Show();
            }
            else
            {
                mobileDeviceSettings.Show();
                mobileDeviceSettings.Activate();
            }
        }

        /// <summary>
        /// Same single-instance window pattern for the direct reader connection window.
        /// </summary>
        private void btnConnectReader_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!this.MdiChildren.Contains(directConnectToReaderForm))
            {
                this.directConnectToReaderForm = new DirectConnectToReaderForm();
                this.directConnectToReaderForm.MdiParent = this;
                this.directConnectToReaderForm.WindowState = FormWindowState.Maximized;
                this.directConnectToReaderForm.Show();
            }
            else
            {
                this.directConnectToReaderForm.Show();
                this.directConnectToReaderForm.Activate();
            }
        }

        /// <summary>
        /// The diagnostic window is kept in a field so Event_DiagnosticReaderStateRecieved can
        /// forward reader states to it once it exists.
        /// </summary>
        private void btnPingReaders_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!this.MdiChildren.Contains(diagnosticWindow))
            {
                this.diagnosticWindow = new DiagnosticWindow();
                this.diagnosticWindow.MdiParent = this;
                this.diagnosticWindow.WindowState = FormWindowState.Maximized;
                this.diagnosticWindow.Show();
            }
            else
            {
                this.diagnosticWindow.Show();
                this.diagnosticWindow.Activate();
            }
        }
    }
}
