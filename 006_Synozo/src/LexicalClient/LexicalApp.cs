using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;
using NetLoc;
using Synozo.ProjectComments;

namespace Synozo.LexicalClient
{
	#region LexicalApp class

	/// ----------------------------------------------------------------------------------
	/// <summary>
	/// This class represents the application that the Lexical Provider belongs to. It
	/// will provide the means for getting the Lexical Provider.
	/// </summary>
	/// ----------------------------------------------------------------------------------
	public abstract class LexicalApp : IDisposable
	{
		#region Constants
		/// <summary>Lexical Provider service type</summary>
		public const string lexicalProviderType = "LexicalProvider";

		// These versions allow for newer versions of Synozo using newer versions of the lexical
		// methods against older versions of the DLLs that implement the services.
		/// <summary>Lookup Word Service version</summary>
		public const int lookupWordVersion = 1;
		/// <summary>Lexical Information Service version</summary>
		public const int lexicalInformationVersion = 2; // Changed to include LexicalEntry
		/// <summary>Lookup Related Word Service version</summary>
		public const int lookupRelatedWordsVersion = 3;
		/// <summary>Maximum Version Supported</summary>
		public const int maxLexicalVersion = lexicalInformationVersion;
		#endregion

		#region Data members
		/// <summary>Lexical provider</summary>
		protected ILexicalProvider lexicalProvider = null;
		/// <summary>List of all the LexicalApps that we know about</summary>
		private static readonly List<LexicalAppFactory> lexicalApplications;
		#endregion

		#region Constructors
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// static (class) constructor
		/// </summary>
		/// ------------------------------------------------------------------------------------
		static LexicalApp()
		{
			lexicalApplications = new List<LexicalAppFactory>();
			// The static constructor registers the built-in factories before any MakeApp or
			// AreAnyInstalled call can look at the list.
			AddAppFactory(LexicalAppType.FieldWorks, new FlexLexicalApp.FlexLexicalAppFactory());
			AddAppFactory(LexicalAppType.WeSay, new WeSayLexicalApp.WeSayLexicalAppFactory());
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Default constructor
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected LexicalApp()
		{
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="projectName">Name of the project.</param>
		/// ------------------------------------------------------------------------------------
		protected LexicalApp(string projectName)
		{
			ProjectName = projectName;
		}
		#endregion

		#region Factory methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Factory method to create a <see cref="LexicalApp"/>
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static LexicalApp MakeApp(LexicalAppType appType)
		{
			foreach (LexicalAppFactory af in lexicalApplications)
			{
				if (af.InternalType == appType)
					return af.Create();
			}

			// An app type with no registered factory is a programming error, not a user condition,
			// so this throws instead of returning null.
			throw new NotImplementedException("LexicalApp is not implemented for " + appType);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Factory method to create a <see cref="LexicalApp"/>
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static LexicalApp MakeApp(AssociatedLexicalProject associatedProject)
		{
			// A missing or invalid association gives null rather than an exception, so callers can
			// treat "no lexical project" as a normal case.
			if (associatedProject == null || !associatedProject.IsValid)
				return null;

			foreach (LexicalAppFactory af in lexicalApplications)
			{
				if (af.InternalType == associatedProject.ApplicationType)
					return af.Create(associatedProject.ProjectId);
			}

			throw new NotImplementedException("LexicalApp is not implemented for " + associatedProject.ApplicationType);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Adds a new <see cref="LexicalApp"/> factory to the list of known lexical apps.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static void AddAppFactory(LexicalAppType forType, LexicalAppFactory appFactory)
		{
			// Any factory already registered for the same type is removed first. This keeps at
			// most one factory per type, so the last registration wins and MakeApp finds it.
			lexicalApplications.RemoveAll(af => af.InternalType == forType);
			lexicalApplications.Add(appFactory);
		}
		#endregion

		#region Properties and abstract methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Return the type of application. This must return the same value as the
		/// corresponding (through a factory that creates objects of that type) method
		/// on a <see cref="LexicalAppFactory"/>.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected abstract LexicalAppType InternalType { get; }

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets a value indicating whether the lexical application is installed on this
		/// machine. This must return the same value as the corresponding (through a factory
		/// that creates objects of that type) property on a <see cref="LexicalAppFactory"/>.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public abstract bool IsInstalled { get; }

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Start the application to provide the specified type of service.
		/// </summary>
		/// <param name="providerType">Type of service to start.</param>
		/// <returns><c>true</c> lexical provider successfully started; <c>false</c> if not
		/// successfully started.</returns>
		/// ------------------------------------------------------------------------------------
		protected abstract bool StartProvider(string providerType);
		#endregion

		#region IDisposable Members
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Dispose the lexical service providers.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public abstract void Dispose();
		#endregion

		#region Public methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Launches the lexical application so the user can choose the project that shall be
		/// associated with a translation project and returns an associated project object for
		/// the chosen lexcial project.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public abstract AssociatedLexicalProject ChooseProjectAssociation(ScrText synozoProject);

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the highest supported version of the specified service.
		/// </summary>
		/// <param name="providerType">The provider type.</param>
		/// <returns>The highest supported version of the service or zero if the service is
		/// not supported</returns>
		/// ------------------------------------------------------------------------------------
		public abstract int GetSupportedVersion(string providerType);

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Returns the name of an application so it can be displayed to the user.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public abstract string UiName { get; }

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Name of project. Assumes project is already associated if needed
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public string ProjectName { get; private set; }

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the lexical provider or <c>null</c> if the lexical provider could not be
		/// accessed.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public ILexicalProvider LexicalProvider
		{
			// Each access may reconnect or even launch the application. Callers should hold on to
			// the result for a sequence of calls instead of reading this property repeatedly.
			get { return StartProvider(lexicalProviderType) ? WrapProvider(lexicalProvider) : null; }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// The provider as callers get it. The channel itself stays in lexicalProvider, where
		/// Dispose closes it and a fault drops it.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected virtual ILexicalProvider WrapProvider(ILexicalProvider provider)
		{
			return provider;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets a value indicating whether there are any lexical applications installed on the
		/// system.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static bool AreAnyInstalled
		{
			// This is true if any registered factory reports an installed application. With no
			// factories it is false.
			get { return lexicalApplications.Any(appFactory => appFactory.IsAppInstalled); }
		}
		#endregion
	}
	#endregion

	#region WCFLexicalApp abstract class
	/// ----------------------------------------------------------------------------------
	/// <summary>
	/// This class represents a lexical application that uses WCF services.
	/// </summary>
	/// ----------------------------------------------------------------------------------
	public abstract class WCFLexicalApp : LexicalApp
	{
		#region Data members
		private ILexicalServiceProvider serviceProvider;
		private readonly TimeSpan timeoutForClose = new TimeSpan(0, 0, 5);

		/// <summary>Minimun amount of time between subsequent pings of the service</summary>
		private const int timeBetweenPingAttempts = 1000;
		/// <summary>The last time a ping was issued</summary>
		private DateTime previousPingAttempt;
		#endregion

		#region Constructors
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Default constructor
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected WCFLexicalApp()
		{
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="projectName">Name of the project.</param>
		/// ------------------------------------------------------------------------------------
		protected WCFLexicalApp(string projectName) : base(projectName)
		{
		}
		#endregion

		#region IDisposable Members
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Closes the connections with the service providers.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public override void Dispose()
		{
			// Each close is done on its own with errors ignored, so a faulted service channel does
			// not stop the lexical provider from closing too.
			if (serviceProvider != null)
			{
				Utilities.ErrorUtils.IgnoreErrors(() =>
					((ICommunicationObject)serviceProvider).Close(timeoutForClose));
			}

			if (lexicalProvider != null)
			{
				Utilities.ErrorUtils.IgnoreErrors(() =>
					((ICommunicationObject)lexicalProvider).Close(timeoutForClose));
			}
		}
		#endregion

		#region Public methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Launches the lexical application so the user can choose the project that shall be
		/// associated with a translation project and returns an associated project object for
		/// the chosen lexical project.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public override AssociatedLexicalProject ChooseProjectAssociation(ScrText synozoProject)
		{
			// A new GUID name per call keeps concurrent choices from sharing a temp file.
			var fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

			if (GetProjectAssociation(fileName))
			{
				// A read failure yields a null project id, which still produces an association
				// object. Callers check IsValid, as MakeApp does.
				var projectId = Utilities.ErrorUtils.IgnoreErrors(() => File.ReadAllText(fileName, Encoding.UTF8));
				return new AssociatedLexicalProject(InternalType, projectId);
			}

			return null;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the highest supported version of the specified service.
		/// </summary>
		/// <param name="providerType">The provider type.</param>
		/// <returns>The highest supported version of the service or zero if the service is
		/// not supported</returns>
		/// ------------------------------------------------------------------------------------
		public override int GetSupportedVersion(string providerType)
		{
			if (!EnsureServiceProviderIsConnected())
				return 0;

			// An error from the service is swallowed here. The return then comes from
			// IgnoreErrors's failure value instead of a version number.
			return Utilities.ErrorUtils.IgnoreErrors(() => serviceProvider.GetSupportedVersion(providerType));
		}

		#endregion

		#region Overridden methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Start the application to provide the specified type of service.
		/// </summary>
		/// <param name="providerType">Type of service to start.</param>
		/// <returns><c>true</c> lexical provider successfully started; <c>false</c> if not
		/// successfully started.</returns>
		/// ------------------------------------------------------------------------------------
		protected override bool StartProvider(string providerType)
		{
			if (!EnsureServiceProviderIsConnected())
				return false;

			// The lexical provider is reused once it is connected. It is cleared by
			// Provider_Faulted or by a failed ping, which forces a new location lookup.
			if (providerType == lexicalProviderType && lexicalProvider != null)
				return true;

			Uri providerLocation;
			try
			{
				// The service decides where the provider lives for this project. If it throws, the
				// provider is treated as unavailable instead of letting the error reach the
				// caller.
				providerLocation = serviceProvider.GetProviderLocation(ProjectName, providerType);
			}
			catch
			{
				return false;
			}

			// Only the lexical provider type can be opened. Any other providerType gets false,
			// even after a successful location lookup.
			if (providerType == lexicalProviderType)
				lexicalProvider = OpenConnection<ILexicalProvider>(providerLocation);
			else
				return false;

			return (lexicalProvider != null);
		}
		#endregion

		#region Private methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private bool EnsureServiceProviderIsConnected()
		{
			// The application is launched only when no existing service can be reached. A running
			// instance for the same pipe name is reused.
			if (!OpenServiceProvider())
			{
				var lexProcess = StartLexicalApplication();
				if (lexProcess == null)
					return false;

				var responded = false;

				try
				{
					Utilities.Progress.ProgressUtils.Execute(string.Empty,
						Utilities.Progress.CancelModes.cancelAllowed,
						() =>
						{
							// The progress text is saved here and put back after the loop, so the
							// caller's progress message survives the wait.
							var text = Utilities.Progress.Progress.Mgr.Text;
							Utilities.Progress.Progress.Mgr.Text = string.Format(
								Localizer.Str("Starting {0}..."), UiName);

							// This polls every 500 ms until the service answers, the user cancels,
							// or the started process exits. Only the exit case is reported to the
							// user as a failure.
							while (!responded && !Utilities.Progress.Progress.Mgr.Cancelled && !lexProcess.HasExited)
							{
								System.Threading.Thread.Sleep(500);
								responded = OpenServiceProvider();
							}

							Utilities.Progress.Progress.Mgr.Text = text;
					});

					// A process that exits before answering most likely could not open the
					// project, so the user is told. A plain cancel falls through and returns the
					// responded flag as it stood.
					if (lexProcess.HasExited)
					{
						System.Windows.Forms.MessageBox.Show(string.Format(Localizer.Str(
							"Unable to start {0} for project:\n{1}."), UiName, ProjectName),
							Localizer.Str("Synozo"), System.Windows.Forms.MessageBoxButtons.OK,
							System.Windows.Forms.MessageBoxIcon.Hand);

						return false;
					}
				}
				catch (Utilities.Progress.ProgressCancelledException)
				{ }

				// This is false when the user cancelled before the service answered.
				return responded;
			}

			return true;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private bool OpenServiceProvider()
		{
			if (String.IsNullOrEmpty(MainServicePipeName))
			{
				return false;
			}

			if (serviceProvider != null)
			{
				try
				{
					var thisPingAttempt = DateTime.Now;
					var timeSpan = thisPingAttempt - previousPingAttempt;
					// The ping only goes over the pipe when more than timeBetweenPingAttempts
					// (1000 ms) have passed since the last check. Calls that come closer together
					// report the cached connection as alive without asking the service.
					if (timeSpan.TotalMilliseconds > timeBetweenPingAttempts)
						serviceProvider.Ping();

					// This is updated even when no ping was sent, so steady calls less than a
					// second apart keep putting the next real ping off.
					previousPingAttempt = thisPingAttempt;
					return true;
				}
				catch
				{
					// A failed ping means the service is gone, and the lexical provider came from
					// that service. Both channels are dropped, so the next StartProvider fetches a
					// fresh provider location.
					Utilities.ErrorUtils.IgnoreErrors(() =>
						((ICommunicationObject)serviceProvider).Close(timeoutForClose));

					Utilities.ErrorUtils.IgnoreErrors(() =>
						((ICommunicationObject)lexicalProvider).Close(timeoutForClose));

					serviceProvider = null;
					lexicalProvider = null;
				}
			}

			var servProvider = OpenConnection<ILexicalServiceProvider>(
				new Uri(@"net.pipe://localhost/" + MainServicePipeName));

			if (servProvider != null)
			{
				// serviceProvider is stored only after the first ping succeeds, so it never holds
				// a channel that has not answered. IgnoreErrors returns false here if the ping
				// throws.
				return Utilities.ErrorUtils.IgnoreErrors(() =>
				{
					servProvider.Ping();
					serviceProvider = servProvider;
					previousPingAttempt = DateTime.Now;
					return true;
				});
			}

			return false;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Opens the connection.
		/// </summary>
		/// <param name="connectionLocation">The connection location.</param>
		/// <returns>The service provider client</returns>
		/// ------------------------------------------------------------------------------------
		private T OpenConnection<T>(Uri connectionLocation)
		{
			var binding = new NetNamedPipeBinding();
			// These settings must match what the service side expects on the same pipe. The size
			// limits are raised so large results, such as a full Lexemes() list, are not rejected
			// by the default WCF quotas.
			binding.Security.Mode = NetNamedPipeSecurityMode.None;
			binding.MaxBufferSize = int.MaxValue;
			binding.MaxReceivedMessageSize = int.MaxValue;
			binding.MaxBufferPoolSize *= 2;
			binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;

			return Utilities.ErrorUtils.IgnoreErrors(() =>
			{
				var channelFactory = new ChannelFactory<T>(binding, connectionLocation.ToString());
				// The default serializer caps the number of objects per message. Each operation's
				// cap is raised so that large entry graphs can be deserialized.
				foreach (var op in channelFactory.Endpoint.Contract.Operations)
					op.Behaviors.Find<DataContractSerializerOperationBehavior>().MaxItemsInObjectGraph = int.MaxValue;

				var provider = channelFactory.CreateChannel();

				((ICommunicationObject)provider).Faulted += Provider_Faulted;
				return provider;
			});
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Handles the communication error with the provider.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event
		/// data.</param>
		/// ------------------------------------------------------------------------------------
		private void Provider_Faulted(object sender, EventArgs e)
		{
			// The sender is compared by reference to tell which field to clear; the fields hold
			// the channels themselves (a wrapper is made only when the provider is handed out).
			if (sender == serviceProvider)
			{
				Utilities.ErrorUtils.IgnoreErrors(() =>
						((ICommunicationObject)serviceProvider).Close(timeoutForClose));
				serviceProvider = null;
			}
			else if (sender == lexicalProvider)
			{
				Utilities.ErrorUtils.IgnoreErrors(() =>
						((ICommunicationObject)lexicalProvider).Close(timeoutForClose));
				lexicalProvider = null;
			}
		}
		#endregion

		#region Abstract methods and properties
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Launches the lexical application so the user can choose the project that shall be
		/// associated with a translation project.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected abstract bool GetProjectAssociation(string fileName);

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Starts the lexical application that provides the services requested by Synozo. If
		/// the application is already running, nothing happens.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected abstract System.Diagnostics.Process StartLexicalApplication();

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the name of the pipe used to provide services.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected abstract string MainServicePipeName { get; }
		#endregion
	}
	#endregion

	#region FlexLexicalApp class

	/// ----------------------------------------------------------------------------------
	/// <summary>
	/// This class represents the Flex Language Explorer.
	/// </summary>
	/// ----------------------------------------------------------------------------------
	sealed class FlexLexicalApp : WCFLexicalApp
	{
		/// <summary>
		/// FLEx only accepts FormD strings, while Synozo passes FormC. This wrapper normalizes
		/// each lexical form on the way in. Entries, senses, glosses and language ids pass through
		/// unchanged.
		/// </summary>
		class FlexLexicalProviderWrapper : ILexicalProvider
		{
			private readonly ILexicalProvider wrappedProvider;

			public FlexLexicalProviderWrapper(ILexicalProvider wrapped)
			{
				wrappedProvider = wrapped;
			}

			public void ShowEntry(string entry, EntryType entryType)
			{
				// Synozo strings are always FormC at this time, so we'll
				// convert them to FormD here because FLEx only deals with FormD.
				wrappedProvider.ShowEntry(entry.Normalize(NormalizationForm.FormD), entryType);
			}

			public void ShowRelatedWords(string entry, EntryType entryType)
			{
				// Synozo strings are always FormC at this time, so we'll
				// convert them to FormD here because FLEx only deals with FormD.
				wrappedProvider.ShowRelatedWords(entry.Normalize(NormalizationForm.FormD), entryType);
			}

			public IEnumerable<LexicalEntry> Lexemes()
			{
				return wrappedProvider.Lexemes();
			}

			public LexicalEntry GetLexeme(LexemeType type, string lexicalForm, int homograph)
			{
				// Synozo strings are always FormC at this time, so we'll
				// convert them to FormD here because FLEx only deals with FormD.
				return wrappedProvider.GetLexeme(type, lexicalForm.Normalize(NormalizationForm.FormD), homograph);
			}

			public void AddLexeme(LexicalEntry lexeme)
			{
				wrappedProvider.AddLexeme(lexeme);
			}

			public LexSense AddSenseToEntry(LexemeType type, string lexicalForm, int homograph)
			{
				return wrappedProvider.AddSenseToEntry(type,
					lexicalForm.Normalize(NormalizationForm.FormD), homograph);
			}

			public LexGloss AddGlossToSense(LexemeType type, string lexicalForm,
				int homograph, string senseId, string language, string text)
			{
				return wrappedProvider.AddGlossToSense(type,
					lexicalForm.Normalize(NormalizationForm.FormD), homograph, senseId, language, text);
			}

			public void RemoveGloss(LexemeType type, string lexicalForm,
				int homograph, string senseId, string language)
			{
				wrappedProvider.RemoveGloss(type,
					lexicalForm.Normalize(NormalizationForm.FormD), homograph, senseId, language);
			}

			public void Save()
			{
				wrappedProvider.Save();
			}
		}


		#region Data members
		private static readonly string fwInstallLocation;
		#endregion

		#region Constructors
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Default constructor
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private FlexLexicalApp()
		{
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="projectName">Name of the project.</param>
		/// ------------------------------------------------------------------------------------
		private FlexLexicalApp(string projectName) : base(projectName)
		{
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// static (class) constructor
		/// </summary>
		/// ------------------------------------------------------------------------------------
		static FlexLexicalApp()
		{
			// Version 8 registry settings are preferred, with 7.0 as the fallback. If neither key
			// exists, fwInstallLocation stays null and IsInstalled is false.
			using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
				@"SOFTWARE\SOLTATRO\FieldWorks\8", false))
			{
				if (key == null)
				{
					using (var key7 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
						@"SOFTWARE\SOLTATRO\FieldWorks\7.0", false))
					{
						if (key7 == null)
							return;
						// FwExeDir is taken first; RootCodeDir is used only when FwExeDir is
						// missing or is not a string.
						fwInstallLocation = key7.GetValue("FwExeDir") as string ??
							key7.GetValue("RootCodeDir") as string;
					}
				}
				else
				{
					fwInstallLocation = key.GetValue("FwExeDir") as string ??
						key.GetValue("RootCodeDir") as string;

				}
			}
		}
		#endregion

		#region Overridden properties and methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the name of the pipe used to provide services.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override string MainServicePipeName
		{
			get
			{
				// A null name makes OpenServiceProvider fail at once instead of opening a pipe.
				// Path separators become ':' so a project path can form part of the pipe name.
				return string.IsNullOrEmpty(ProjectName) ? null :
					"FieldWorks:" + ProjectName.Replace('\\', ':').Replace('/', ':');
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Name of the lexical application, for display to the user.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public override string UiName
		{
			get { return Localizer.Str("FieldWorks Language Explorer"); }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Return the type of application.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override LexicalAppType InternalType
		{
			get { return LexicalAppType.FieldWorks; }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Starts the lexical application that provides the services requested by Synozo. If
		/// the application is already running, nothing happens.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override System.Diagnostics.Process StartLexicalApplication()
		{
			if (!IsInstalled || string.IsNullOrEmpty(ProjectName))
				return null;

			return Utilities.ErrorUtils.IgnoreErrors(() =>
			{
				var p = new System.Diagnostics.Process();

				// -noui and -appServerMode start FieldWorks only as a service host for the named
				// project, which then publishes the pipe that OpenServiceProvider waits for.
				p.StartInfo = new System.Diagnostics.ProcessStartInfo(FwExePath,
					"-db " + QuoteArgument(ProjectName) + " -noui -appServerMode");

				p.StartInfo.UseShellExecute = false;
				p.Start();
				return p;
			});
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Launches the lexical application so the user can choose the project that shall be
		/// associated with a translation project.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override bool GetProjectAssociation(string fileName)
		{
			if (!IsInstalled)
				return false;

			return Utilities.ErrorUtils.IgnoreErrors(() =>
			{
				var p = new System.Diagnostics.Process();
				// FieldWorks writes the chosen project id into fileName. Exit code 0 means the
				// user picked a project and the file can be read.
				p.StartInfo = new System.Diagnostics.ProcessStartInfo(
					FwExePath, "-chooseProject " + QuoteArgument(fileName));

				p.StartInfo.UseShellExecute = false;
				p.Start();
				p.WaitForExit();
				return (p.ExitCode == 0);
			});
		}
		#endregion

		#region Lexical Factory

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Factory to create a <see cref="FlexLexicalApp"/>
		/// </summary>
		/// ------------------------------------------------------------------------------------
		internal sealed class FlexLexicalAppFactory : LexicalAppFactory
		{
			/// --------------------------------------------------------------------------------
			/// <summary>
			/// Creates a <see cref="FlexLexicalApp"/> that wraps all strings to make them FormD
			/// Unicode.
			/// </summary>
			/// --------------------------------------------------------------------------------
			public LexicalApp Create()
			{
				return new FlexLexicalApp();
			}

			/// --------------------------------------------------------------------------------
			/// <summary>
			/// Creates a <see cref="FlexLexicalApp"/> that wraps all strings to make them FormD
			/// Unicode.
			/// </summary>
			/// --------------------------------------------------------------------------------
			public LexicalApp Create(string projectName)
			{
				return new FlexLexicalApp(projectName);
			}

			/// --------------------------------------------------------------------------------
			/// <summary>
			/// Indicates the type of Lexical App produced by the Factory
			/// </summary>
			/// --------------------------------------------------------------------------------
			public LexicalAppType InternalType
			{
				get { return LexicalAppType.FieldWorks; }
			}

			/// --------------------------------------------------------------------------------
			/// <summary>
			/// Gets a value indicating whether the lexical application is installed or not.
			/// </summary>
			/// --------------------------------------------------------------------------------
			public bool IsAppInstalled
			{
				get { return !string.IsNullOrEmpty(FwExePath) && File.Exists(FwExePath); }
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the path to the FieldWorks executable.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private static string FwExePath
		{
			get
			{
				// This is null when no install location was found, so callers must check for null
				// or empty before using the path.
				return !string.IsNullOrEmpty(fwInstallLocation) ?
					Path.Combine(fwInstallLocation, "FieldWorks.exe") : null;
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Quotes a command line argument so that quotes and backslashes in it are passed on
		/// literally.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private static string QuoteArgument(string arg)
		{
			// The result is always wrapped in double quotes, so an empty argument still reaches
			// the process as one empty argument ("").
			var sb = new StringBuilder("\"");
			int backslashes = 0;
			foreach (char ch in arg)
			{
				if (ch == '\\')
				{
					backslashes++;
					continue;
				}
				// Backslashes are held back until the next character shows how they must be
				// written. Before a quote, each one is doubled and one more escapes the quote
				// itself; before any other character they pass through as they are. For example,
				// a\"b becomes a\\\"b inside the quotes.
				sb.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
				backslashes = 0;
				sb.Append(ch);
			}
			// Trailing backslashes are doubled so the closing quote added next is not escaped by
			// them. For example, C:\dir\ becomes "C:\dir\\".
			sb.Append('\\', backslashes * 2);
			return sb.Append('"').ToString();
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Hands out the provider wrapped, so that lexical forms reach FLEx in FormD.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override ILexicalProvider WrapProvider(ILexicalProvider provider)
		{
			return new FlexLexicalProviderWrapper(provider);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets a value indicating whether the lexical application is installed or not.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public override bool IsInstalled
		{
			get { return !string.IsNullOrEmpty(FwExePath) && File.Exists(FwExePath); }
		}
		#endregion
	}
	#endregion

	#region Lexical Data Classes
	///<summary>
	///This class is used to pass information to and from the lexical system.
	///This is one of a series of related classes parallel to the MultilingualStrings.
	///The user of this data structure can't do anything productive without consulting the lexical system for
	///the available alternate orthographies, definition and lexemic information. This data structure simply provides the mechanism
	///to pass in this information.
	///</summary>
	[DataContract(Namespace = "LexicalData")]
	public sealed class LexicalEntry
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public LexicalEntry(LexemeType type, string form, int homograph)
		{
			Type = type;
			LexicalForm = form;
			Homograph = homograph;
			Senses = new List<LexSense>();
		}

		/// <summary>
		/// The type of the lexeme
		/// </summary>
		[DataMember]
		public LexemeType Type { get; private set; }

		/// <summary>
		/// The lexical form of the lexeme
		/// </summary>
		[DataMember]
		public string LexicalForm { get; private set; }

		/// <summary>
		/// The homograph number of the lexeme
		/// </summary>
		[DataMember]
		public int Homograph { get; private set; }

		/// <summary>
		/// Gets/sets the list of Senses in this entry
		/// </summary>
		[DataMember]
		public IList<LexSense> Senses { get; set; }
	}

	/// <summary>
	/// This class is used to pass information to the lexical system
	/// This is one of a series of related classes parallel to the MultilingualStrings.
	/// A sense is a sub-part of an entry that contains an array of glosses.
	/// </summary>
	[DataContract(Namespace = "LexicalData")]
	public sealed class LexSense
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public LexSense(string id)
		{
			Id = id;
			Glosses = new List<LexGloss>();
		}

		/// <summary>
		/// The Unique (immutable) id of the sense (Handles multiple senses)
		/// </summary>
		[DataMember]
		public string Id { get; private set; }

		/// <summary>
		/// Array of glosses: may be empty
		/// </summary>
		[DataMember]
		public IList<LexGloss> Glosses { get; set; }
	}
	/// <summary>
	/// This class is used to pass information to and from the lexical system.
	/// This is one of a series of related classes parallel to the MultilingualStrings.
	/// A gloss is a multi-word translation of a lexical meaning of a morpheme.
	/// </summary>
	[DataContract(Namespace = "LexicalData")]
	public sealed class LexGloss
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="language"></param>
		/// <param name="text"></param>
		public LexGloss(string language, string text)
		{
			Language = language;
			Text = text;
		}

		/// <summary>
		///identifies the writing system
		/// </summary>
		[DataMember]
		public string Language { get; private set; }

		/// <summary>
		///text of the form
		/// </summary>
		[DataMember]
		public string Text { get; private set; }
	}

	#endregion

	#region WeSayLexicalApp class

	/// ----------------------------------------------------------------------------------
	/// <summary>
	/// This class represents the WeSay lexical application
	/// </summary>
	/// ----------------------------------------------------------------------------------
	sealed class WeSayLexicalApp : WCFLexicalApp
	{
		#region WeSayLexicalAppFactory class

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Factory to create instances of <see cref="WeSayLexicalApp" />.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		internal sealed class WeSayLexicalAppFactory : LexicalAppFactory
		{
			#region LexicalAppFactory Members
			/// --------------------------------------------------------------------------------
			/// <summary>
			/// Create a <see cref="WeSayLexicalApp" /> object
			/// </summary>
			/// --------------------------------------------------------------------------------
			public LexicalApp Create()
			{
				return new WeSayLexicalApp();
			}

			/// --------------------------------------------------------------------------------
			/// <summary>
			/// Create a <see cref="WeSayLexicalApp" /> object
			/// </summary>
			/// --------------------------------------------------------------------------------
			public LexicalApp Create(string projectName)
			{
				return new WeSayLexicalApp(projectName);
			}

			/// --------------------------------------------------------------------------------
			/// <summary>
			/// Indicates the type of Lexical App produced by the Factory
			/// </summary>
			/// --------------------------------------------------------------------------------
			public LexicalAppType InternalType
			{
				get { return LexicalAppType.WeSay; }
			}

			/// --------------------------------------------------------------------------------
			/// <summary>
			/// Gets a value indicating whether the lexical application is installed or not.
			/// </summary>
			/// --------------------------------------------------------------------------------
			public bool IsAppInstalled
			{
				get { return false; }
			}

			#endregion
		}
		#endregion

		#region Constructors
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Default constructor
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private WeSayLexicalApp()
		{
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="projectName">Name of the project.</param>
		/// ------------------------------------------------------------------------------------
		private WeSayLexicalApp(string projectName) : base(projectName)
		{
		}
		#endregion

		#region Overridden methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Launches the lexical application so the user can choose the project that shall be
		/// associated with a translation project.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override bool GetProjectAssociation(string fileName)
		{
			throw new NotImplementedException();
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Starts the lexical application that provides the services requested by Synozo. If
		/// the application is already running, nothing happens.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override System.Diagnostics.Process StartLexicalApplication()
		{
			throw new NotImplementedException();
		}
		#endregion

		#region Overridden properties and methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the name of the pipe used to provide services.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override string MainServicePipeName
		{
			get { throw new NotImplementedException(); }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Name of the lexical application, for display to the user.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public override string UiName
		{
			get { return Localizer.Str("WeSay"); }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Return the type of application.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override LexicalAppType InternalType
		{
			get { return LexicalAppType.WeSay; }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets a value indicating whether the lexical application is installed or not.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public override bool IsInstalled
		{
			get { return false; }
		}
		#endregion
	}
	#endregion
}
