using System;
using System.Threading;
using System.Xml.Serialization;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces;

namespace Quasaren.Common.Base
{
    /// <summary>
    /// Base of the objects of the video system (devices, channels, inputs). Each new object gets
    /// an id unique in the process; a loaded object keeps the id it was saved with.
    /// </summary>
    [Serializable]
    public abstract class QuasarenObject : HierarchyObject, IQuasarenObject, IInit, IDisposable
    {
        private static int lastQuasarenId = 0;

        private int quasarenId;
        private int quasarenDBId = -1;
        private string name = "";
        private string description = "";
        private string textState = "";
        private bool enabled = true;
        private bool visible = true;
        private bool allowControl = true;
        [NonSerialized]
        private bool isDisposed = false;
        [NonSerialized]
        private Stats stats;

        /// <summary>
        /// Working state of the object that is not configuration.
        /// </summary>
        [Serializable]
        protected class VariablesQuasarenObject
        {
            /// <summary>
            /// False while a constructor is still setting the object up.
            /// </summary>
            public bool bInitComplete;
        }

        [NonSerialized]
        protected VariablesQuasarenObject varQuasarenObject = new VariablesQuasarenObject();

        protected QuasarenObject()
            : this(null)
        {
        }

        /// <summary>
        /// A new object sets up its working state (InitVar) and the objects it owns
        /// (InitializeObjects) here, after its owner is known; a loaded one does it in OpenInit.
        /// </summary>
        protected QuasarenObject(QuasarenObject owner)
        {
            quasarenId = Interlocked.Increment(ref lastQuasarenId);
            parent = owner;
            InitVar();
            InitializeObjects();
            varQuasarenObject.bInitComplete = true;
        }

        public virtual int QuasarenId
        {
            get { return quasarenId; }
            set { quasarenId = value; }
        }

        public int QuasarenDBId
        {
            get { return quasarenDBId; }
            set { quasarenDBId = value; }
        }

        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }

        public virtual string Description
        {
            get { return description; }
            set { description = value; }
        }

        [XmlIgnore]
        public virtual string TextState
        {
            get { return textState; }
            set { textState = value; }
        }

        /// <summary>
        /// OnEnabledChanged runs only when the value really changes.
        /// </summary>
        public virtual bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value)
                    return;
                enabled = value;
                OnEnabledChanged();
            }
        }

        public virtual bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public bool AllowControl
        {
            get { return allowControl; }
            set { allowControl = value; }
        }

        [XmlIgnore]
        public virtual bool IsDisposedQuasarenObject
        {
            get { return isDisposed; }
            set { isDisposed = value; }
        }

        [XmlIgnore]
        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        /// <summary>
        /// Object to lock on when the state of this object is changed from several threads.
        /// </summary>
        [XmlIgnore]
        public virtual object LockObject
        {
            get { return this; }
        }

        /// <summary>
        /// Statistics of the object, made on first use by CreateStats.
        /// </summary>
        [XmlIgnore]
        public Stats Stats
        {
            get
            {
                if (stats == null)
                    stats = CreateStats();
                return stats;
            }
            protected set { stats = value; }
        }

        protected virtual Stats CreateStats()
        {
            return new Stats();
        }

        protected virtual void OnEnabledChanged()
        {
        }

        protected virtual ReturnCode InitVar()
        {
            return ReturnCode.OK;
        }

        protected virtual ReturnCode InitializeObjects()
        {
            return ReturnCode.OK;
        }

        protected virtual void InitializeText()
        {
        }

        public virtual string OpenInit(ICmd cmd)
        {
            InitializeText();
            InitVar();
            return "";
        }

        public virtual string CloseInit(ICmd cmd)
        {
            return "";
        }

        /// <summary>
        /// This object when the id is its own, otherwise null; containers look through their
        /// children.
        /// </summary>
        public virtual IQuasarenObject GetQuasarenObject(int _quasarenId)
        {
            return quasarenId == _quasarenId ? this : null;
        }

        public virtual string ToFullString()
        {
            return Name;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            isDisposed = true;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
