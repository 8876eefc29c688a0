/*
 * Extension helpers in three groups. The first walks the parent chain of application objects to
 * find the device they belong to: FindDeviceId climbs ParentId links through the given collection
 * until it reaches a CommonSystem, and GetAllDeviceElements and FindTheSame use it to limit a
 * search to one device. The second covers small number and character conversions and reflection
 * checks. The third places windows, filters checked items and looks up translations.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common.Collections;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;

namespace Calsavex.NIS.Common
{
    public static class ExtensionMethods
    {
        #region Methods
        /// <summary>
        /// Recurses up ParentId links, looking each parent up in appObjects, and a CommonSystem is
        /// its own device. The result is -1 when the object is neither type, when its ParentId is
        /// zero or less, or when a parent is not in the collection.
        /// </summary>
        public static long FindDeviceId(this AppObject thisAppObject, IEnumerable<AppObject> appObjects)
        {
            if (thisAppObject is CommonSystem)
                return thisAppObject.Id;
            if (thisAppObject is SystemElem)
            {
                long parentId = (thisAppObject as SystemElem).ParentId;
                if (parentId > 0)
                {
                    AppObject parentAppObject = appObjects.FirstOrDefault(x => x.Id == parentId);
                    if (parentAppObject != null)
                    {
                        return FindDeviceId(parentAppObject, appObjects);
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Edits the list's SystemElem objects in place and skips every other kind of object.
        /// </summary>
        public static void ChangeParentId(this List<AppObject> appObjects, long fromParentId, long toParentId)
        {
            foreach (var elem in appObjects)
            {
                if (elem is SystemElem)
                {
                    SystemElem systemElem = elem as SystemElem;
                    if (systemElem.ParentId == fromParentId)
                    {
                        systemElem.ParentId = toParentId;
                    }
                }
            }
        }
        /// <summary>
        /// The list is walked only when the result is enumerated, and each element climbs its whole
        /// parent chain with a linear lookup at every step. The device itself is included, and a
        /// deviceId of -1 yields every object whose chain reaches no CommonSystem.
        /// </summary>
        public static IEnumerable<AppObject> GetAllDeviceElements(this List<AppObject> appObjects, long deviceId)
        {
            foreach (AppObject appObject in appObjects)
            {
                if (FindDeviceId(appObject, appObjects) == deviceId)
                {
                    yield return appObject;
                }
            }
        }
        /// <summary>
        /// Returns the first of the device's elements, in list order, for which IsTheSame is true,
        /// or null when none matches.
        /// </summary>
        public static AppObject FindTheSame(this List<AppObject> appObjects, AppObject objectToFind, long deviceId)
        {
            foreach (AppObject appObject in GetAllDeviceElements(appObjects, deviceId))
            {
                if (appObject.IsTheSame(objectToFind))
                {
                    return appObject;
                }
            }
            return null;
        }

        public static char DecToChar(this int i)
        {
            return (char)i;
        }

        public static string DecToHex(this int i)
        {
            // Gives at least two upper-case digits: 10 gives "0A" and 300 gives "12C".
            return i.ToString("X2");
        }

        public static string DecToBinary(this int i)
        {
            // Pads to eight digits but never cuts: 5 gives "00000101" and 300 gives "100101100".
            return Convert.ToString(i, 2).PadLeft(8, '0');
        }

        public static bool IsFlagSet(this Enum value, Enum flag)
        {
            // Enum.HasFlag returns true for a zero flag and throws when the two enums are of
            // different types.
            return value.HasFlag(flag);
        }

        public static string DecToHex(this byte i)
        {
            return ((int)i).DecToHex();
        }

        public static string DecToBinary(this byte i)
        {
            return ((int)i).DecToBinary();
        }

        /// <summary>
        /// Returns the UTF-16 code unit, so 'A' gives 65.
        /// </summary>
        public static int CharToDec(this char x)
        {
            return x;
        }
        /// <summary>
        /// The int cast drops digits toward zero: 2.567 with 2 becomes 256.7, cut to 256, then
        /// 2.56, and -2.567 gives -2.56. A negative precisionCut cuts to tens or hundreds, so
        /// 1234.5 with -2 gives 1200.
        /// </summary>
        public static double Round(this double value, int precisionCut)
        {
            double precision = Math.Pow(10, precisionCut);
            return ((int)(value * precision)) / precision;
        }

        public static bool IsSameOrBaseFor(this Type potentialBase, Type potentialDescendant)
        {
            // IsSubclassOf ignores interfaces, so when the base is an interface this is true only
            // if both types are equal.
            return potentialDescendant.IsSubclassOf(potentialBase)
                   || potentialDescendant == potentialBase;
        }

        public static bool HasInterface(this object item, Type interfaceType)
        {
            // Compares exact Type objects, so a generic interface definition does not match its
            // constructed forms.
            return item.GetType().GetInterfaces().Contains(interfaceType);
        }

        #endregion Methods

        public static void SetStartUpWindowPosition(this Window window)
        {
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        public static void SetOnCenter(this Window window, int screenNumber)
        {
            Rectangle rect = ClientSide.Screens.GetBounds(screenNumber);

            // Rectangle sizes are integers, so the screen's halves round down, and the window's
            // Width and Height must already hold real sizes. For example, a screen with Left 1920
            // and Width 1920 and a window 800 wide give Left = 1920 + 960 - 400 = 2480.
            window.Left = rect.Left + (rect.Width / 2) - (window.Width / 2);
            window.Top = rect.Top + (rect.Height / 2) - (window.Height / 2);
        }

        public static List<T> ObtainElements<T>(this IEnumerable<CheckableAdapter<T>> adapters)
        {
            // Keeps only checked adapters, in their original order, and returns the elements they
            // wrap.
            return adapters.Where(x => x.IsChecked).Select(x => x.Element).ToList();
        }

        /// <summary>
        /// The attribute of type T on the enum value's member, or null when it has none.
        /// </summary>
        public static T GetAttributeOfType<T>(this Enum enumValue) where T : Attribute
        {
            // Looks the member up by the value's name. A combined flags value such as "A, B", or a
            // value with no named member, finds no field, so the result is null.
            var member = enumValue.GetType().GetField(enumValue.ToString());
            return member == null ? null : (T)Attribute.GetCustomAttribute(member, typeof(T));
        }

        public static string ObtainTranslation(this Enum enumKind)
        {
            string translationKey = enumKind.ToString();
            // Maps enum names whose translation key differs from the name. The lookup is
            // case-sensitive, and any name not listed is used as the key unchanged.
            Dictionary<string, string> keysNormalization = new Dictionary<string, string>()
            {
                { "block", "Lock/Disable reader" },
                { "disable", "Disable reader" },
                { "enable", "Enable reader" },
                { "User", "Operator" },
                { "ExceedLimitLicense", "Exceed the limit specified in the license." },
                { "BadLoginOrPassword", "Bad login or password" },
                { "getTime", "Get time" },
                { "selectAlternativeTreshold", "Turn on alternative alarm threshold" },
                { "selectNormalTreshold", "Turn on normal alarm threshold" },
                { "enableMaxOnly", "Turn off differential alarm threshold" },
                { "disableMaxOnly", "Turn on differential alarm threshold" },
                { "enableAll", "EnableAll" },
                { "turnOnInspectionMode", "Turn on inspection mode"},
                { "turnOffInspectionMode", "Turn off inspection mode"},
                { "Overview", "Check overview informations"}
            };

            if (keysNormalization.ContainsKey(translationKey))
                translationKey = keysNormalization[translationKey];

            return Translation.dictionary.Instance[translationKey];
        }

        public static List<T> ValuesToList<T>(this IList<TreeNode<T>> tree)
        {
            List<T> keysList = new List<T>();
            foreach (var node in tree)
            {
                // Adds each node's Values to the result, node by node in list order.
                keysList.AddRange(node.Values);
            }
            return keysList;
        }
    }
}
