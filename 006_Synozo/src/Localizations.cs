using System;

namespace Synozo
{
	#region NonStealableWriteLock class
	/// <summary>
	/// Encapsulates a WriteLock and adds the ability to prevent a lock being stolen.
	/// </summary>
	public class NonStealableWriteLock
	{
		private WriteLock writeLock;
		private bool safeToSteal = false;

		/// <summary>
		/// Gets a non-stealable write lock
		/// </summary>
		/// <param name="manager"></param>
        /// <param name="scope"></param>
		/// <returns></returns>
		public static NonStealableWriteLock Obtain(WriteLockManager manager, WriteScope scope)
		{
			// A null lock means the scope could not be obtained; callers get null rather than a
			// wrapper around nothing.
			WriteLock writeLock = manager.ObtainLock(scope);
			if (writeLock == null)
				return null;

			return new NonStealableWriteLock(writeLock);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="writeLock"></param>
		private NonStealableWriteLock(WriteLock writeLock)
		{
			this.writeLock = writeLock;
			if (writeLock != null)
			{
				// Subscribing lets this wrapper veto any request to take the lock while it still
				// holds unsaved changes.
				writeLock.LockRequested += new System.ComponentModel.CancelEventHandler(writeLock_LockRequested);
			}
		}

        /// <summary>
        /// Called when some other object would like to steal the lock object
        /// If called before NotifyAndRelease then the lock will not be stolen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		void writeLock_LockRequested(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Until NotifyAndRelease sets safeToSteal, every steal request is cancelled, so the
			// lock stays with this holder through the save.
			if (!safeToSteal)
			{
				// Don't want to lose lock until we have saved
				e.Cancel = true;
			}
		}

        /// <summary>
        /// Makes the lock available to be stolen and releases it.
        /// </summary>
        public void NotifyAndRelease()
        {
            // make lock available to be stolen
            safeToSteal = true;
            // Notify that our updates have completed
            writeLock.NotifyChange();
            // Release comes after NotifyChange so listeners see the change while this holder still
            // owns the lock.
            writeLock.Release();
        }

		/// <summary>
		/// Releases the lock
		/// </summary>
		public void Release()
		{
			// Plain release skips NotifyChange and leaves safeToSteal false.
			writeLock.Release();
		}
		}
	#endregion

	/// <summary>
	/// Container for translation info. This maintains the project type
	/// and information about the base project (derived) project on which
	/// it is dependent. Instances of this class are immutable.
	/// </summary>
	public sealed class TranslationInformation
	{
		/// <summary/>
		public readonly Utilities.Enum<ProjectType> Type;
		/// <summary/>
		public readonly string BaseProjectName;
        /// <summary>
        /// Identifier for project identified above.
        /// </summary>
        public readonly string BaseProjectGuid;

		/// <summary>
		/// Split with a limit of 3 keeps any further colons inside the third piece, so
		/// "Type:Name:Guid:x" gives a guid of "Guid:x".
		/// </summary>
		private static readonly char[] splitChar = new char[] { ':' };

		/// <summary>
		/// Initialize a new instance of the TranslationProjectType class.
		/// </summary>
		/// <param name="scrText"><see cref="ScrText"/> of project we are
		/// interested in.</param>
		public TranslationInformation(ScrText scrText)
		{
			string textInfo = scrText.GetParameterValue(ScrText.ParamName.TranslationInfo);
			if (string.IsNullOrEmpty(textInfo))
			{
				// This seems to have been the old (pre 13.10) representation in the project file
				textInfo = scrText.GetParameterValue(ScrText.ParamName.BaseTranslation);
				// Copies the older parameter into TranslationInfo so later reads find it there,
				// even when it is null or empty.
				scrText.SetParameterValue(ScrText.ParamName.TranslationInfo, textInfo);
			}


            // A null value gives zero pieces and falls to the default branch instead of throwing.
            var pieces = textInfo == null ? new string[0] :
                               textInfo.Split(splitChar, 3);

			// Two pieces, such as "Standard:Name" from the older format, carry no guid; anything
			// other than two or three pieces is treated as no translation info at all.
			if (pieces.Length == 3 || pieces.Length == 2)
			{
				Type = new Utilities.Enum<ProjectType>(pieces[0]);
				BaseProjectName = pieces[1];
				BaseProjectGuid = pieces.Length == 3 ? pieces[2] : string.Empty;
			}
			else
			{
				// The fallback type is never derived, so the base name and guid can stay empty.
				Type = scrText.IsResourceText ? ProjectType.Resource : ProjectType.Standard;
				BaseProjectName = string.Empty;
				BaseProjectGuid = string.Empty;
			}
		}

		/// <summary>
		/// Initialize a new instance of the TranslationInformation class.
		/// This constructor requires that a type that isn't a derived type
		/// </summary>
		/// <param name="type">Project type. Must be some type other than derived.</param>
		public TranslationInformation(Utilities.Enum<ProjectType> type)
			: this(type, string.Empty, string.Empty)
		{
		}

		/// <summary>
		/// Initialize a new instance of the TranslationProjectType class.
		/// </summary>
		/// <param name="type">The Project type</param>
		/// <param name="baseProjectName">Name of the project on which this
		/// project is based. Used for derived translations only.</param>
        /// <param name="guid">Identifying guid of base project</param>
        public TranslationInformation(Utilities.Enum<ProjectType> type, string baseProjectName, string guid)
		{
			// Derived types cannot exist without a base name, because BaseScrText looks the base
			// up by that name.
			if(type.IsDerivedType() && string.IsNullOrEmpty(baseProjectName))
				throw new InvalidOperationException(
					"Derived project type must define the base project name");

			Type = type;
			BaseProjectName = baseProjectName;
			BaseProjectGuid = guid;
		}

		/// <summary>
		/// Initialize a new instance of the TranslationProjectType class
		/// based on an existing instance with a new GUID value.
		/// </summary>
		/// <remarks>
		/// This is useful when creating a copy of a base project that
		/// existed prior to TranslationInformation.
		/// </remarks>
        public TranslationInformation(TranslationInformation orig, string newGuid)
            : this(orig.Type, orig.BaseProjectName, newGuid)
        { }

		/// <summary>
		/// Gets the project that this project is based on if it is a
		/// derived translation type. Returns null if this project is not
		/// derived or if the base project cannot be found.
		/// </summary>
		public ScrText BaseScrText
		{
			get
			{
				if (!IsValidDerivedTranslation)
					return null;
				ScrText st = ScrTextCollection.Find(BaseProjectName);
				// The guid must match too, so a different project that reuses the base name is not
				// taken as the base.
				if (st != null && st.Guid == BaseProjectGuid)
					return st;
				return null;
			}
		}

		/// <summary>
		/// Indicates whether the base translation of a derived translation exists
		/// </summary>
		/// <value><c>true</c> if the base translation exists; otherwise, <c>false</c>.</value>
		public bool BaseTranslationExists
		{
			get { return (BaseScrText != null); }
		}

		/// <summary>
		/// Gets a value indicating whether this is derived type and has the
		/// necessary information to locate the base project.
		/// </summary>
		public bool IsValidDerivedTranslation
		{
			get
			{
				return Type.IsDerivedType() && !string.IsNullOrEmpty(BaseProjectName);
			}
		}

		/// <summary>
		/// Determine whether the base project name and guid match expected values.
		/// </summary>
        /// <param name="name">Expected base project name</param>
        /// <param name="guid">Expected guid of base project</param>
		/// <returns>
		/// <c>true</c> if the base name and guid are the same as the base
		/// of this translation project; otherwise <c>false</c>.
		/// </returns>
        public bool IsDerivedFrom(string name, string guid)
        {
            // Requires a valid derived type as well, so a non-derived project with matching empty
            // strings is never reported as derived.
            return IsValidDerivedTranslation && BaseProjectName == name && BaseProjectGuid == guid;
        }

		/// <summary/>
		public override string ToString()
		{
			// Same colon-separated layout the ScrText constructor parses back.
			return Type + ":" + BaseProjectName + ":" + BaseProjectGuid;
		}
	}
}
