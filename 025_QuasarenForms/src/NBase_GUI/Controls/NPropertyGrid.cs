/*
 * Property grid that re-reads its selected object once a second, so the values shown follow
 * changes made elsewhere. Refreshing pauses while the grid holds focus, so ticks don't rebuild it
 * under a user's edit. A timer raises its ticks on the grid's thread, and each tick assigns
 * SelectedObject to itself, which makes the grid reload the values.
 */
using System;
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Controls {
    public class NPropertyGrid : PropertyGrid {

        #region Objects
        private System.Timers.Timer timerDataRefresh;
        public NPropertyGrid() {
            timerDataRefresh = new System.Timers.Timer(1000);
            timerDataRefresh.Elapsed += new System.Timers.ElapsedEventHandler(timerDataRefresh_Elapsed);
            // SynchronizingObject makes Elapsed run through this control's Invoke, so it executes
            // on the UI thread.
            timerDataRefresh.SynchronizingObject = this;
            timerDataRefresh.Start();
            this.Focus();
            this.Validate(true);

        }

        private object synchSelectObject = new object();

        /// <summary>
        /// Hides the base property so that any exception raised while the base grid takes the new
        /// object is caught and discarded.
        /// </summary>
        public new object SelectedObject {
            get { return base.SelectedObject; }
            set {
                try {
                    base.SelectedObject = value;
                }
                catch (Exception) { }
            }
        }

        private delegate void InvokeCallTick(object sender, System.Timers.ElapsedEventArgs e);

        bool bStopRefresh = false;
        private void timerDataRefresh_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
            if (bStopRefresh) return;
            try {
                // The Invoke branch calls this method again on the UI thread; there, assigning
                // SelectedObject to itself rebuilds the grid from the current property values.
                if (this.InvokeRequired) this.Invoke(new InvokeCallTick(timerDataRefresh_Elapsed), new object[] { sender, e });
                else SelectedObject = SelectedObject;
            }
            catch (Exception) { }
        }
        #endregion

        #region Overrides

        protected override void OnEnter(EventArgs e) {

            base.OnEnter(e);


            // Refreshing stops on entering and resumes on leaving, so ticks don't rebuild the grid
            // while it has focus.
            bStopRefresh = true;
        }

        protected override void OnLeave(EventArgs e) {

            base.OnLeave(e);

            bStopRefresh = false;
        }

        protected override void OnLostFocus(EventArgs e) {
            base.OnLostFocus(e);

        }

        protected override void OnGotFocus(EventArgs e) {
            base.OnGotFocus(e);

        }

        protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e) {
            base.OnPropertyValueChanged(e);
        }

        protected override void Dispose(bool disposing) {
            // The timer is stopped first so that no further tick arrives for a control being
            // disposed.
            timerDataRefresh.Stop();
            base.Dispose(disposing);

        }
        #endregion
    }
}
