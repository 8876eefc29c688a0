/*
 * Backs the video view editor: it loads division templates and views from QuasarenViewStorage,
 * adds views built on the first template, removes the selected view and saves through the storage.
 * RefreshValidationError reports a name clash between the selected view and any other view.
 */
namespace Calsavex.NIS.Client.QUASAREN2_Controls.VideoConfig
{
    using Seldelor.Utilities.Bindable;
    using Calsavex.NIS.Common;
    using Calsavex.NIS.Common.ClientSide;
    using Calsavex.NIS.Common.QUASARENControls;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Video.Core.Template;
    using ViewModelWithValidation = Common.ViewModelWithValidation<Common.QUASARENControls.VideoView>;

    public class ConfigVideoViewViewModel : ViewModelWithValidation
    {
        internal static List<VideoDivisionTemplate> AllFilters { get; private set; }

        private VideoView selectedView;
        private List<VideoDivisionTemplate> lista = new List<VideoDivisionTemplate>();
        private List<String> globalStreams = new List<String>();

        public ConfigVideoViewViewModel()
        {
            // Replaced by Load straight away; the commands are created before Load runs.
            Items = new List<VideoView>();
            InitCommands();
            Load();
        }

        /// <summary>
        /// Both lists come from QuasarenViewStorage, and Save writes back through that same storage.
        /// </summary>
        private void Load()
        {
            lista = ClientSide.Instance.QuasarenViewStorage.Divisions;

            Items = ClientSide.Instance.QuasarenViewStorage.Views;
        }

        [Obsolete]
        private void InitializeDevision()
        {
            lista.Add(DivisionTemplateFactory.CreateDivisionTemplate(Division._1_X_1, 0.002f));
            lista[0].Name = "Division 1x1";
            lista.Add(DivisionTemplateFactory.CreateDivisionTemplate(Division._2_X_2, 0.002f));
            lista[1].Name = "Division 2x2";
            lista.Add(DivisionTemplateFactory.CreateDivisionTemplate(Division._3_X_3, 0.002f));
            lista[2].Name = "Division 3x3";
        }

        #region Public Properties
        public VideoView SelectedView
        {
            get { return selectedView; }
            set
            {
                SetProperty(ref selectedView, value);
            }
        }

        public List<VideoDivisionTemplate> Lista
        {
            get { return lista; }
            set { SetProperty(ref lista, value); }
        }

        public List<String> GlobalStreams
        {
            get { return globalStreams; }
            set { SetProperty(ref globalStreams, value); }
        }

        #endregion

        #region Commands

        public RelayCommand AddViewCommand { get; private set; }
        public RelayCommand RemoveViewCommand { get; private set; }

        private void InitCommands()
        {
            AddViewCommand = new RelayCommand(AddView);
            RemoveViewCommand = new RelayCommand(RemoveView);
        }

        void AddView(Object param)
        {
            // Without any division template, no view is added. A new view always gets the name
            // "New View Name" and the first template, so a second add gives two views with that
            // name, which RefreshValidationError flags once one of them is selected.
            if (lista != null && lista.Count > 0)
            {
                var videoView = new VideoView("New View Name", lista[0]);

                Items.Add(videoView);
                OnPropertyChanged("Collection");
            }
        }

        void RemoveView(object param)
        {
            // A null selection removes nothing. The first remaining view is then selected; when
            // none remain, the selection is not reset.
            Items.Remove(selectedView);
            OnPropertyChanged("Collection");

            if (Items.Count > 0)
            {
                SelectedView = Items[0];
            }
        }

        #endregion

        public void Save()
        {
            ClientSide.Instance.QuasarenViewStorage.Save();
        }

        public override void RefreshValidationError()
        {
            // Only the selected view is checked: names must match exactly and Ids must differ. For
            // example, views "Lobby" with Id 1 and "Lobby" with Id 2 give "NameError" whichever is
            // selected. With no selection the error is cleared.
            if (selectedView != null && Items.Where(a => a.Name == selectedView.Name && a.Id != selectedView.Id).FirstOrDefault() != null)
            {
                ValidationError = "NameError";
            }
            else
            {
                ValidationError = String.Empty;
            }
        }
    }
}
