/*
 * Layered input contracts. A base carries a name and a description, a marker interface marks
 * inputs, and boolean, double, list and range inputs are built on top of them.
 */
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Enums.InputOutput;
using System;

namespace Quasaren.Common.Interfaces.InputOutput
{
    public interface IInputOutputBaseElement
    {
        string NameElement { get; }
        string DescriptionElement { get; }
    }

    //1
    public interface IInputBaseElement : IInputOutputBaseElement
    {}
    //2
    public interface IInputBoolElement : IInputElement, IInputBaseElement, IInputOutputBaseElement
    {
        InputOutputState IsOn { get; }
        DateTime LastOnStamp { get; }
    }

    //3
    public interface IInputDoubleElement : IInputElement, IInputBaseElement, IInputOutputBaseElement
    {
        double Value { get; }
    }
    //4
    public interface IInputElementList : IInputBaseElement, IInputOutputBaseElement
    {
        /// <summary>
        /// GetInputsCollection maps integer keys to child inputs, so a list element can hold any
        /// input built on IInputBaseElement.
        /// </summary>
        System.Collections.Generic.Dictionary<int, IInputBaseElement> GetInputsCollection();
    }
    //5
    public interface IInputElementRange : IInputDoubleElement, IInputElement, IInputBaseElement, IInputOutputBaseElement
    {
        DateTime LastSetValue { get; }
        /// <summary>
        /// This Value redeclares the one from IInputDoubleElement. A single public property in an
        /// implementation satisfies both, unless they are implemented explicitly.
        /// </summary>
        double Value { get; }
        double MinValue { get; }
        double MaxValue { get; }
        void ResetMinMax();
    }
}
