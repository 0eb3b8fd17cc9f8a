using System;

namespace AdvancedInspector
{
    /// <summary>
    /// Renders a string field within
    /// <see cref="UnityEditor.EditorGUILayout.BeginScrollView(UnityEngine.Vector2)"/>
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class TextFieldAttribute : Attribute, IListAttribute
    {
        #region Fields

        /// <summary>
        /// Defaults used by the shorter overloads; TITLE fills in when no title is given.
        /// </summary>
        private const String TITLE = "Select Path...";
        /// <summary>
        /// The empty PATH constant is passed by the shorter overloads, so it replaces the field
        /// initialiser below.
        /// </summary>
        private const String PATH = "";
        private const String EXTENSION = "";

        #endregion // Fields

        #region Constructors

        public TextFieldAttribute(TextFieldType type) :
                this(type, TITLE, PATH, EXTENSION)
        {
        }

        public TextFieldAttribute(TextFieldType type, String title) :
                this(type, title, PATH, EXTENSION)
        {
        }

        public TextFieldAttribute(TextFieldType type, String title,
            String path) : this(type, title, path, EXTENSION)
        {
        }

        #endregion // Constructors

        #region Properties

        private String title = String.Empty;

        /// <summary>
        /// Gets or sets the title of the browse file and folder dialogs.
        /// </summary>
        /// <value>The title.</value>
        public String Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// The field initialiser never survives, because every constructor ends at the
        /// four-argument form, which assigns path.
        /// </summary>
        private String path = "C:\\";

        /// <summary>
        /// Gets or sets the path to use when the browse file and folder dialogs
        /// are first opened.
        /// </summary>
        /// <value>The path of the folder to open.</value>
        public String Path
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// String.Empty by default; the shorter overloads pass EXTENSION, also empty.
        /// </summary>
        private String extension = String.Empty;

        /// <summary>
        /// Gets or sets the file extension for the desired file within the browse
        /// file dialog. Will automatically limit the file selection to only
        /// supported extensions.
        /// </summary>
        /// <value>The extensions to limit the dialog to.</value>
        public String Extension
        {
            get { return extension; }
            set { extension = value; }
        }

        private TextFieldType type;

        /// <summary>
        /// Gets or sets the <see cref="AdvancedInspector.TextFieldType" />
        /// </summary>
        /// <value>The <see cref="AdvancedInspector.TextFieldType" />.</value>
        public TextFieldType Type
        {
            // The field-type setting is required in every constructor; the setter can change it
            // later.
            get { return type; }
            set { type = value; }
        }

        #endregion // Properties

        #region Methods

        public TextFieldAttribute(TextFieldType type, String title,
            String path, String extension)
        {
            // Every overload ends here, so all four fields are always assigned from the arguments,
            // including null if passed.
            this.type = type;
            this.title = title;
            this.path = path;
            this.extension = extension;
        }

        #endregion // Methods
    }
}
