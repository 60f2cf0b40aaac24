using System;
using System.Threading;

using TELTAVIO.Devices;

namespace ZenveRex.Actions
{
    /// <summary>
    /// Bildet die Basisklasse für sämtliche Aktionen ab.
    /// </summary>
    public abstract class BaseAction
    {
        #region Private Methods

        /// <summary>
        /// Erstellt den ausführenden Thread und gibt ihn zurück.
        /// </summary>
        /// <returns>Der erstellte Thread.</returns>
        protected abstract Thread CreateThread();

        #endregion

        #region Protected Members

        /// <summary>
        /// Enthält das Syncobjekt.
        /// </summary>
        protected readonly object syncRoot = new object();

        /// <summary>
        /// Enthält den ausführenden Thread.
        /// </summary>
        private Thread worker = null;

        /// <summary>
        /// Wird auf true gesetzt, wenn der Prozess gestartet wird und nach der Beendigung auf false gesetzt. Während diese Variabel TRUE hat, wird an der Aufzeichnung gearbeitet.
        /// </summary>
        private volatile bool isRunning = false;

        /// <summary>
        /// Wird auf true gesetzt, wenn der Prozess abgebrochen werden soll.
        /// </summary>
        private volatile bool doStop = false;

        /// <summary>
        /// Wird der Prozess erfolgreich ausgeführt, wird diese Variable auf TRUE gesetzt (default: FALSE).
        /// </summary>
        private volatile bool isSuccess = false;

        /// <summary>
        /// Enthält die letzte Exception welche bei der Ausführung des Downloads aufgetret ist.
        /// </summary>
        private Exception pLastException = null;

        /// <summary>
        /// Enthält eine Zählvariable für die Anzahl Ausführungen.
        /// </summary>
        private volatile int pRunCounter = 0;

        #endregion

        #region Konstruktor

        /// <summary>
        /// Konstruktor für die Basisklasse <see cref="BaseAction"/>.
        /// </summary>
        public BaseAction()
        {
            // No device by default; derived actions that need one must have it set before Start.
            DataLogger = null;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Liefert oder setzt das zu verwendende <see cref="DataLoggerDevice">StandAlone-Device</see>.
        /// </summary>
        public DataLoggerDevice DataLogger { get; set; }

        /// <summary>
        /// Liefert den Wert TRUE, wenn der Download noch am ausführen ist.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                bool b;
                lock (syncRoot)
                {
                    // Reads under syncRoot so callers on other threads see a value consistent with
                    // the other state fields.
                    b = this.isRunning;
                }
                return b;
            }
            protected set
            {
                lock (syncRoot)
                {
                    this.isRunning = value;
                }
            }
        }

        /// <summary>
        /// Liefert den Wert TRUE in der Variable, wenn alle Schritte erfolgreich ausgeführt werden konnten.
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                bool b;
                lock (syncRoot)
                {
                    b = this.isSuccess;
                }
                return b;
            }
            protected set
            {
                lock (syncRoot)
                {
                    this.isSuccess = value;
                }
            }
        }

        /// <summary>
        /// Liefert die letzte Exception welche bei der Ausführung des Downloads aufgetreten ist.
        /// </summary>
        public Exception LastException
        {
            get
            {
                Exception e;
                lock (syncRoot)
                {
                    e = this.pLastException;
                }
                return e;
            }
            protected set
            {
                lock (syncRoot)
                {
                    this.pLastException = value;
                }
            }
        }

        #endregion

        #region Events

        private event System.EventHandler evh_EndProcessing;
        private event System.EventHandler evh_BeginProcessing;
        private event TELTAVIO.Devices.ProcessStateEventHandler evh_Processing;

        /// <summary>
        /// Tritt ein, wenn die Synchronisierung beendet wurde.
        /// </summary>
        public event System.EventHandler BeginProcessing
        {
            add
            {
                this.evh_BeginProcessing += value;
            }
            remove
            {
                this.evh_BeginProcessing -= value;
            }
        }

        /// <summary>
        /// Tritt ein, wenn die Synchronisierung beendet wurde.
        /// </summary>
        public event System.EventHandler EndProcessing
        {
            add
            {
                this.evh_EndProcessing += value;
            }
            remove
            {
                this.evh_EndProcessing -= value;
            }
        }


        /// <summary>
        /// Tritt ein, wenn die Synchronisierung beendet wurde.
        /// </summary>
        public event TELTAVIO.Devices.ProcessStateEventHandler Processing
        {
            add
            {
                this.evh_Processing += value;
            }
            remove
            {
                this.evh_Processing -= value;
            }
        }

        protected virtual void OnBeginProcessing(System.EventArgs args)
        {
            if (this.evh_BeginProcessing != null)
            {
                // Raised on the worker thread; handlers that touch the UI must marshal to the
                // dispatcher themselves.
                evh_BeginProcessing(this, args);
            }
        }

        protected virtual void OnEndProcessing(System.EventArgs args)
        {
            if (this.evh_EndProcessing != null)
            {
                // Raised on the worker thread before IsRunning is reset, so handlers still see
                // IsRunning as true.
                evh_EndProcessing(this, args);
            }
        }

        protected virtual void OnProcessing(TELTAVIO.Devices.ProcessStateEventArgs args)
        {
            if (this.evh_Processing != null)
            {
                evh_Processing(this, args);
            }
        }

        private event TELTAVIO.Devices.BeginProcessEventHandler evh_BeginProcessingEx;

        /// <summary>
        /// Tritt ein, wenn die Synchronisierung beendet wurde.
        /// </summary>
        public event TELTAVIO.Devices.BeginProcessEventHandler BeginProcessingEx
        {
            add
            {
                this.evh_BeginProcessingEx += value;
            }
            remove
            {
                this.evh_BeginProcessingEx -= value;
            }
        }

        protected virtual void OnBeginProcessingEx(TELTAVIO.Devices.BeginProcessEventArgs args)
        {
            if(this.evh_BeginProcessingEx != null)
            {
                evh_BeginProcessingEx(this, args);
            }
        }

        #endregion

        #region Public Methods

        #region Asynchron

        /// <summary>
        /// Startet das registrierte <see cref="ExportRecordToCSV">Exportprocedere</see> asynchron.
        /// </summary>
        /// <exception cref="InvalidOperationException">Die Aktionen wird bereits ausgeführt.</exception>        
        public void Start()
        {
            // The check and the later set of isRunning by the worker are not atomic, so two quick
            // Start calls can both pass before the worker marks itself running.
            if (this.isRunning)
                throw new InvalidOperationException("Der Prozess wird bereits ausgeführt.");

            // Cleared before the new thread starts so a Stop from an earlier run does not cancel
            // this one.
            this.doStop = false;
            this.worker = this.CreateThread();
            // The action passes itself as the thread argument; the static worker method casts it
            // back.
            this.worker.Start(this);
        }

        /// <summary>
        /// Stoppt eine asychrone Ausführung.
        /// </summary>
        public void Stop()
        {
            // Only sets a flag; the worker must poll DoStop to stop, and this method does not wait
            // for it.
            this.doStop = true;
        }
        #endregion

        #region Synchron lösung

        /// <summary>
        /// Startet den Downloadprozess und kehrt erst dann wieder zurück, wenn der Prozess auch beendet wurde.
        /// </summary>
        /// <exception cref="InvalidOperationException">Die Aktionen wird bereits ausgeführt.</exception>  
        public void StartWaitFinish()
        {
            // Counter read before start lets the wait loop tell this run's completion from an
            // earlier one.
            int minRunCounter = this.RunCounter;
            if (this.isRunning)
                throw new InvalidOperationException("Der Prozess wird bereits ausgeführt.");

            this.doStop = false;
            this.worker = this.CreateThread();
            this.worker.Start(this);

            // Waits until the counter has moved and IsRunning is false again, or until the worker
            // thread has exited; checking IsRunning alone would return at once, before the worker
            // sets it to true. Polls every 50 ms and
            // blocks the calling thread, so it must not be called on the UI thread.
            Thread startedWorker = this.worker;
            while(((minRunCounter == this.RunCounter) || this.IsRunning) && startedWorker.IsAlive)
                Thread.Sleep(50);
        }

        #endregion

        #endregion

        #region Protected Properties

        /// <summary>
        /// Liefert oder setzt den aktuellen Wert des Laufzählers.
        /// </summary>
        protected int RunCounter
        {
            get
            {
                int b;
                lock (this.syncRoot)
                {
                    b = this.pRunCounter;
                }
                return b;
            }
            set
            {
                lock (this.syncRoot)
                {
                    // Read and written under syncRoot; the worker increments it as get-then-set,
                    // which is safe only because one worker runs at a time.
                    this.pRunCounter = value;
                }
            }
        }

        /// <summary>
        /// Liefert oder setzt eine Stopanweisung für eine asynchrone Ausführung.
        /// </summary>
        protected bool DoStop
        {
            get
            {
                bool b;
                lock (this.syncRoot)
                {
                    b = this.doStop;
                }
                return b;
            }
            set
            {
                lock (this.syncRoot)
                {
                    this.doStop = value;
                }
            }
        }

        #endregion
    }
}
