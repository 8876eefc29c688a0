/*
 * Backs a name-editing property control. It holds a list of application objects and an optional
 * main object being edited, and registers a validation rule on Name that rejects blank names and
 * names already used by another object. Setting Name writes the value through to the main object,
 * and InitData copies the main object's name back into Name.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using Translation;
namespace Calsavex.NIS.Client
{

    internal class BasePropControlViewModel : ViewModels.ValidatableViewModelBase
    {

        /// <summary>
        /// Backing field for Name, which the validation rule reads directly.
        /// </summary>
        public string _name;
        private readonly INavigator _navigator;
        private readonly ITorlaren _torlaren;
        private List<AppObject> _appObjects = new List<AppObject>();
        private AppObject _mainObject = default(AppObject);
        public AppObject MainObject { get => _mainObject; set => _mainObject = value; }


        #region Constructor
        public BasePropControlViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs = null)
            : base(navigator)
        {
            // With no list given, every object is loaded from torlaren; a passed list is used as it
            // is.
            if (objs == null)
                AppObjects = torlaren.AppObjects.GetAll().ToList();
            else
                AppObjects = objs;
            _navigator = navigator;
            _torlaren = torlaren;

            // The rule is registered once here; OnPropertyNameChanged runs it again through
            // Validate each time Name changes.
            AddRule(nameof(Name), () =>
            {
                return ValidateDeviceName();
            });
        }
        #endregion


        #region Methods
        /// <summary>
        /// Walks ParentId links upward through AppObjects until it reaches a CommonSystem or a
        /// parent id matches nothing. For example, if element A's parent is B and B's parent is
        /// system S, the result is S; if any parent is missing, the result is null. A CommonSystem
        /// argument returns the list's entry with the same Id, not the argument itself.
        /// </summary>
        public CommonSystem FindRoot(AppObject appObject)
        {
            if (appObject == null) return null;
            if (appObject is CommonSystem root) return AppObjects.FirstOrDefault(x => x.Id == appObject.Id) as CommonSystem;
            var main = default(CommonSystem);
            var obj = appObject;
            do
            {
                // Every object below the root is read as a SystemElem to get its ParentId.
                var child = (SystemElem)obj;
                obj = AppObjects.Where(x => x.Id == child.ParentId).FirstOrDefault();
            } while (!(obj is CommonSystem) && obj != null && !(obj is CommonSystem));
            if (obj is CommonSystem) main = obj as CommonSystem;
            else main = null;
            return main;
        }

        public virtual void OnPropertyNameChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Name)) Validate(nameof(Name));
        }

        public virtual T GetNewAppObject<T>() where T : class => MainObject as T;
        public virtual RuleResult ValidateDeviceName()
        {
            // IsNullOrWhiteSpace also covers null and empty, so a name of spaces fails with the
            // same message.
            if (string.IsNullOrEmpty(_name) ||
                string.IsNullOrWhiteSpace(_name))
                return new RuleResult(dictionary.Instance["Name can not be empty"]);

            // With no main object, any existing name clashes. When editing, the main object's own
            // Id is excluded. For example, if the list holds "X" with Id 5, editing Id 5 and
            // keeping "X" is valid, but a new object named "X" is rejected as repeated.
            if (_mainObject == null)
            {
                if (_appObjects.Where(x => x.Name == Name).FirstOrDefault() != null)
                    return new RuleResult(dictionary.Instance["Name is reapeted"]);
            }
            else if (_appObjects.Where(x => x.Name == Name && !x.Id.Equals(_mainObject.Id)).FirstOrDefault() != null)
                return new RuleResult(dictionary.Instance["Name is reapeted"]);
            return RuleResult.Valid;
        }
        public virtual void InitData()
        {
            // Assigning through the Name setter means a non-null main object also gets its own
            // name written back to it.
            if(_mainObject == null)
            {
                Name = "";
                return;
            }
            Name = _mainObject.Name;
        }


        #endregion
        public List<AppObject> AppObjects { get => _appObjects; set => SetProperty(ref _appObjects, value); }

        public string LabelName { get => dictionary.Instance["Name"]; }
        #region Properties

        public virtual string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // SetProperty returns true only on an actual change, so the main object is updated
                // only then.
                if (SetProperty(ref _name, value))
                {
                    if (MainObject != null)
                    {
                        _mainObject.Name = value;
                    }
                }
            }
        }
        #endregion
    }
}
