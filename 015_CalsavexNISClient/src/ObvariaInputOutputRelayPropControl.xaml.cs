/*
 * A property editor control for one object of type ObvariaInput, ObvariaOutput or ObvariaRelay.
 * Each typed constructor stores its object in the matching public field and builds an
 * ObvariaInputOutputRelayViewModel around it. That view model becomes the DataContext, and its
 * ErrorsChanged events are routed to Errors. SetProp later writes the edited result back into
 * whichever field matches the view model's main object.
 */
using System.Collections.Generic;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
	public partial class ObvariaInputOutputRelayPropControl : UserControlWithValidationInfo, ISetProp
	{
		private ObvariaInputOutputRelayViewModel viewModel;
		public ObvariaInput Input;
		public ObvariaOutput Output;
		public ObvariaRelay Relay;

		private List<AppObject> objects;
		/// <summary>
		/// The ": this()" call runs InitializeComponent first, so textBlockName_Title exists before
		/// its Content is assigned below.
		/// </summary>
		public ObvariaInputOutputRelayPropControl(ObvariaInput obvaria, List<AppObject> objs) : this()
		{
			Input = obvaria;
			if (viewModel == null) viewModel = new ObvariaInputOutputRelayViewModel(new Navigator(), new global::Client.Core.TorlarenClient(), objs, Input);
			textBlockName_Title.Content = viewModel.LabelName;
			// hasError is set to true here, before any ErrorsChanged event has arrived.
			hasError = true;
			DataContext = viewModel;
			viewModel.ErrorsChanged += Errors;
			viewModel.AppObjects = objs;
			objects = objs;
		}

		public ObvariaInputOutputRelayPropControl(ObvariaOutput obvaria, List<AppObject> objs) : this()
		{
			Output = obvaria;
			if (viewModel == null) viewModel = new ObvariaInputOutputRelayViewModel(new Navigator(), new global::Client.Core.TorlarenClient(), objs, Output);
			textBlockName_Title.Content = viewModel.LabelName;
			hasError = true;
			DataContext = viewModel;
			viewModel.ErrorsChanged += Errors;
			viewModel.AppObjects = objs;
			objects = objs;
		}

		public ObvariaInputOutputRelayPropControl(ObvariaRelay obvaria, List<AppObject> objs) : this()
		{
			Relay = obvaria;
			if (viewModel == null) viewModel = new ObvariaInputOutputRelayViewModel(new Navigator(), new global::Client.Core.TorlarenClient(), objs, Relay);
			textBlockName_Title.Content = viewModel.LabelName;
			hasError = true;
			DataContext = viewModel;
			viewModel.ErrorsChanged += Errors;
			viewModel.AppObjects = objs;
			objects = objs;
		}

		public ObvariaInputOutputRelayPropControl()
		{
			InitializeComponent();
		}

		private void Errors(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
		{
			hasError = !viewModel.HasErrors;
			if (hasError) OnValidationPropertyChanged?.Invoke();
		}
		

		/// <summary>
		/// Each type test runs separately, so only the field matching the runtime type of
		/// MainObject is replaced, and the other two fields keep their values.
		/// </summary>
		public void SetProp()
		{
			if (viewModel.MainObject is ObvariaInput) Input = viewModel.GetNewAppObject<ObvariaInput>();
			if (viewModel.MainObject is ObvariaOutput) Output = viewModel.GetNewAppObject<ObvariaOutput>();
			if (viewModel.MainObject is ObvariaRelay) Relay = viewModel.GetNewAppObject<ObvariaRelay>();
		}
	}
}
