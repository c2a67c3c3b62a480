/*
 * Xamarin.Forms application that, on its first construction, sets up NLog, Material UI and an
 * Autofac container, then mirrors lifecycle events into a persisted "PostFinalizer" flag. Logging
 * goes to a daily CSV file at Trace and above, while Info and above is also routed through
 * LogMethod into MessagingCenter as LogMSG messages. Static state such as logger, container,
 * builder and iscreate survives repeated App construction, so the one-time setup runs only while
 * iscreate is false. Conf must run before iscreate is set, because BuildContainer refuses to build
 * afterwards.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

using Acr.UserDialogs;

using LorvaVik.Views;
using System.Diagnostics;
using Xamarin.Essentials;

using NLog;
using NLog.Targets;
using NLog.Config;
using System.IO;

using XF.Material.Forms;
using Autofac;
using LorvaVik.Queues;
using Autofac.Core;
using LorvaVik.Common.DATA;
using LorvaVik.Drivers;
using App2;
using LorvaVik.ViewModels;
using System.Threading.Tasks;

namespace LorvaVik
{
    public partial class App : Application
    {
        public static NLog.Logger logger;
        public static IContainer container { get; set; }
        /// <summary>
        /// Path of the CSV log chosen by UpdateConfig; it stays null when no IFileHelper is
        /// available.
        /// </summary>
        public static string CurrentFile;
        static bool isConnect = false;
        public static ContainerBuilder builder = new ContainerBuilder();
        public static LorvaVik.Queues.MainQueue mainQueue = new Queues.MainQueue();

        /// <summary>
        /// NLog's MethodCallTarget calls this by name through reflection, and its five string
        /// parameters match, in order, the five MethodCallParameters added in UpdateConfig. When
        /// the message is empty the exception text is published instead, and any failure is
        /// swallowed so this never throws back into NLog.
        /// </summary>
        public static void LogMethod(string level, string longdate, string message, string except, string callsit)
        {
            try
            {
                Console.WriteLine("l: {0} m: {1}", level, message);
                var m = message;
                if (string.IsNullOrEmpty(message)) m = except;
                MessagingCenter.Send<object, object>(App.Current, EventPoolEnum.EventPoolAllowedEvents.LogMSG.ToString(), new logMsg(level, DateTime.Now, m));
            }
            catch { }
        }

        public App()
        {
            InitializeComponent();

            // Only the first construction configures logging, and LogCONF must come before
            // logger.Trace because the logger is assigned inside it.
            if (!iscreate)
            {
                Device.SetFlags(new[] { "UseLegacyRenderers" });
                LogCONF();

                logger.Trace("Start Conteiner configuranion");
                Material.Init(this);
            }

            MainPage = new MainPage();
            // Conf builds the container while iscreate is still false; setting the flag first
            // would make BuildContainer return without building.
            if (!iscreate) Conf();
            if (!iscreate) MessagingCenter.Send<object>(this, EventPoolEnum.EventPoolAllowedEvents.BarsDisconnect.ToString());
            iscreate = true;
        }
        static bool iscreate = false;
        public static void LogFlush()
        {
            LogManager.Flush();
        }

        void Conf()
        {
            // регистрация всех зависимостей
            DependencyResolver.ResolveUsing((Type type) =>
            {
                if (container.IsRegistered(type))
                    return container.Resolve(type);
                return null;
            });

            Protocol protocol = new Protocol();
            BarsVM barsvm = new BarsVM();
            BarsMainVM mainvm = new BarsMainVM();


            builder.RegisterType<MessageBoxService>().As<IMessageBoxService>().SingleInstance();

            builder.RegisterInstance(protocol).SingleInstance();
            builder.RegisterInstance(barsvm).SingleInstance();
            builder.RegisterInstance(mainvm).SingleInstance();

            BuildContainer();
        }

        public static void BuildContainer()
        {
            // After the first creation no second Build happens, so later registrations on builder
            // never reach container.
            if (iscreate) return;
            container = builder.Build();
        }

        void LogCONF()
        {
            UpdateConfig();
            logger.Info("Logging successful");
        }

        public void UpdateConfig()
        {
            FileTarget fileTarget = new FileTarget();
            fileTarget.Layout = "${date} ${level} ${message}";
            fileTarget.Name = "FileMethodTarget";
            
            var fileHelper = DependencyService.Get<IFileHelper>();
            var path = "";
            if (fileHelper != null)
            {
                var dir = fileHelper.GetDocumentPath();
                // The name is the current culture's short date with slashes and dots stripped, so
                // its digit order follows that culture.
                var name =  System.DateTime.Now.ToShortDateString().Replace("/", string.Empty).Replace(".", string.Empty) + ".log.csv";
                path = System.IO.Path.Combine(dir, name);
                CurrentFile = path;
                fileTarget.FileName = path;
                fileTarget.KeepFileOpen = false;
                // The file rolls daily and keeps at most 20 numbered archives.
                fileTarget.ArchiveEvery = FileArchivePeriod.Day;
                fileTarget.ArchiveNumbering = ArchiveNumberingMode.Rolling;
                fileTarget.MaxArchiveFiles = 20;
                fileTarget.ConcurrentWrites = true;
                fileTarget.Layout = new NLog.Layouts.CsvLayout
                {
                    Delimiter = NLog.Layouts.CsvColumnDelimiterMode.Semicolon,
                    Quoting = NLog.Layouts.CsvQuotingMode.Auto,
                    WithHeader = true,
                    Columns =
                {
                    new NLog.Layouts.CsvColumn("level", "${level:upperCase=true}"),
                    new NLog.Layouts.CsvColumn("time", "${longdate:universalTime=false}"),
                    new NLog.Layouts.CsvColumn("message", "${message}"),
                    new NLog.Layouts.CsvColumn("exception", "${exception:format=ToString}"),
                    new NLog.Layouts.CsvColumn("stacktrace", "${callsite:includeSourcePath=true}"),
                }
                };
            }

            var methodTarget = new MethodCallTarget();
            methodTarget.Name = "MethodTarget";
            // The target locates LogMethod by the assembly-qualified type name plus the method
            // name, so both must stay in step with the LogMethod declaration.
            methodTarget.ClassName = typeof(App).AssemblyQualifiedName;
            methodTarget.MethodName = "LogMethod";

            methodTarget.Parameters.Add(new NLog.Targets.MethodCallParameter("${level:upperCase=true}"));
            methodTarget.Parameters.Add(new NLog.Targets.MethodCallParameter("${longdate:universalTime=false}"));
            methodTarget.Parameters.Add(new NLog.Targets.MethodCallParameter("${message}"));
            methodTarget.Parameters.Add(new NLog.Targets.MethodCallParameter("${exception:format=ToString}"));
            methodTarget.Parameters.Add(new NLog.Targets.MethodCallParameter("${callsite:includeSourcePath=true}"));

            var config = LogManager.Configuration;
            config.AddTarget(fileTarget);
            config.AddTarget(methodTarget);

            // Define rules
            var fileRule = new LoggingRule("*", LogLevel.Trace, fileTarget);
            var methodRule = new LoggingRule("*", LogLevel.Info, methodTarget);

            config.LoggingRules.Add(fileRule);
            config.LoggingRules.Add(methodRule);

            // Activate the configuration
            config.Reload();
            LogManager.Configuration = config;


            logger = LogManager.GetCurrentClassLogger();
            logger.Trace($"log floder {path}");
        }


        protected async override void OnStart()
        {
             await PostFinalizer();
        }

        protected async override void OnSleep()
        {
            await PostFinalizer(true);
            logger.Debug("OnSleep Start");
        }

        protected async override void OnResume()
        {
            await PostFinalizer(false);
            base.OnResume();
            Task.Delay(10).Wait();
            try
            {
                var bth = DependencyService.Get<ISyncSPPBth>();
                // isConnect records whether the ISyncSPPBth service reports IsOpen; a missing
                // service or any other failure is logged as a warning.
                if (!bth.IsOpen) { logger.Debug("OnResume Нет подключения"); isConnect = false; return; }
                isConnect = true; logger.Debug("OnResume Подключение");
            }
            catch (Exception e)
            { 
                    logger.Warn(e); 
            }
        }

        /// <summary>
        /// On the very first start the flag is only created as false; on later starts it is set to
        /// true and saved.
        /// </summary>
        async Task PostFinalizer()
        {
            if (Current.Properties.ContainsKey("PostFinalizer"))
            {
                var t = (bool)Current.Properties["PostFinalizer"];
                
            }
            else
            {
                Current.Properties.Add("PostFinalizer", false);
                return;
            }


            await PostFinalizer(true);
        }

        /// <summary>
        /// Writes and saves the flag only when it already exists, so OnSleep and OnResume change
        /// nothing until OnStart has created it.
        /// </summary>
        async Task PostFinalizer(bool val)
        {
            if (!Current.Properties.ContainsKey("PostFinalizer")) return;

            Current.Properties["PostFinalizer"] = val;

            await Current.SavePropertiesAsync();
        }

    }
}
