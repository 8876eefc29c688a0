using System;
using System.Collections.Generic;
using System.Linq;

using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Counters;
using Calsavex.NIS.Common.Entities;

namespace Server.Core.Factories
{
    /// <summary>
    /// Класс для хранения счетчиков устройств.
    /// </summary>
    /// <typeparam name="TCounterDevice">Счетчики устройств.</typeparam>
    /// <typeparam name="TDevice">Тип устройств.</typeparam>
    /// <typeparam name="TDeviceId">Тип идентификаторов устройств.</typeparam>
    /// <typeparam name="TCounter">Тип идентификаторов счетчиков.</typeparam>
    internal partial class DeviceCountersData<TCounterDevice, TDevice, TDeviceId, TCounter> where TCounterDevice : IDeviceCounters<TDevice, TDeviceId, TCounter>
        where TDevice : IIdentifiable<TDeviceId>, INameable
        where TDeviceId : IComparable<TDeviceId>
        where TCounter : IComparable<TCounter>
    {
        /// <summary>
        /// Variable store set by Initialize; Refresh and the variable helpers need Initialize to
        /// have run first.
        /// </summary>
        private Variables _variables;

        public DeviceCountersData()
        {
            CountersData = new Dictionary<TDeviceId, TCounterDevice>();
        }

        /// <summary>
        /// Содержит счетчики устройств.
        /// </summary>
        public IDictionary<TDeviceId, TCounterDevice> CountersData { get; }

        /// <summary>
        /// The variable store is assigned before the null check, so it is kept even when the method
        /// throws.
        /// </summary>
        public void Initialize(Variables variables, IEnumerable<TCounterDevice> deviceCounters)
        {
            _variables = variables;
            if(deviceCounters == null)
                throw new ArgumentNullException("deviceCounters");

            InitializeDevice(deviceCounters);
        }

        public void InitializeDevice(IEnumerable<TCounterDevice> deviceCounters)
        {
            Add(deviceCounters);
        }

        /// <summary>
        /// Очищает все устройства со счетчиками.
        /// </summary>
        public void Clear()
        {
            CountersData.Clear();
        }

        /// <summary>
        /// Проверяет наличие устройства с определенным Id.
        /// </summary>
        /// <param name="deviceId">Id устройство.</param>
        /// <returns>Код результата работы метода + объект устройства.</returns>
        private (TCounterDevice, CounterResult) Get(TDeviceId deviceId)
        {
            (TCounterDevice, CounterResult) result;
            // On a miss, counterDevice is the default value and the result is UnknownDevice.
            result.Item2 = CountersData.TryGetValue(deviceId, out var counterDevice) ? CounterResult.OK : CounterResult.UnknownDevice;
            result.Item1 = counterDevice;
            return result;
        }

        /// <summary>
        /// Проверяет наличие счетчика в устройстве.
        /// </summary>
        /// <param name="counterDevice">Объект устройства.</param>
        /// <param name="counterId">Id счетчика.</param>
        /// <returns>Код результата работы метода + объект счетчика.</returns>
        private (ICounter<TCounter>, CounterResult) Get(TCounterDevice counterDevice, TCounter counterId)
        {
            (ICounter<TCounter>, CounterResult) result;
            result.Item2 = counterDevice.Counters.TryGetValue(counterId, out var iCounter) ? CounterResult.OK : CounterResult.UnknownCounter;
            result.Item1 = iCounter;
            return result;
        }

        /// <summary>
        /// Проверяет существование Id устройства и Id счетчика.
        /// </summary>
        /// <param name="deviceId">Id устроства.</param>
        /// <param name="counterId">Id счетчика.</param>
        /// <returns>Код результата работы метода + объект счетчика.</returns>
        public (ICounter<TCounter>, CounterResult) Get(TDeviceId deviceId, TCounter counterId)
        {
            (TCounterDevice, CounterResult) result = Get(deviceId);
            if(result.Item2 == CounterResult.OK)
            {
                (ICounter<TCounter>, CounterResult) counterResult;
                counterResult.Item2 = result.Item1.Counters.TryGetValue(counterId, out var iCounter) ? CounterResult.OK : CounterResult.UnknownCounter;
                counterResult.Item1 = iCounter;
                return counterResult;
            }
            else
                return (null, result.Item2);
        }

        /// <summary>
        /// Добавляет счетчик в устройство.
        /// </summary>
        /// <param name="device">Объект устройства.</param>
        /// <param name="counter">Объект счетчика.</param>
        /// <returns>Код результата работы метода.</returns>
        private CounterResult Add(TCounterDevice device, ICounter<TCounter> counter)
        {
            // A counter whose id equals the default of TCounter, such as 0 or null, is rejected as
            // WrongId.
            TCounter counterId = counter.Id;

            if(!counterId.Equals(default(TCounter)))
            {
                if(device.Counters.ContainsKey(counter.Id))
                {
                    (ICounter<TCounter> iCounter, CounterResult result) = Get(device, counter.Id);
                    // The very same counter again returns DoubleObject and changes nothing.
                    if(iCounter.Equals(counter))
                        return CounterResult.DoubleObject;

                    if(counter.VariableIds.Count > 0)
                    {
                        // Variables from the incoming counter are merged into the stored one,
                        // which keeps its own object.
                        long[] validVariableIds = counter.CloneVariables();
                        foreach(long variableId in validVariableIds)
                        {
                            iCounter.AddVariable(variableId);
                        }
                    }

                    // If the merged variable count differs from the incoming one, the stored
                    // counter had variables the new one lacks or some could not be added.
                    if(iCounter.VariableIds.Count != counter.VariableIds.Count)
                        return CounterResult.CouldNotAddVariable;

                    // Same id but a different name is reported as CheckParameters after the
                    // variables have already been merged.
                    if(iCounter.Name != counter.Name)
                        return CounterResult.CheckParameters;

                    // RefreshStatus means an existing counter with the same id and name got the
                    // variables merged.
                    return CounterResult.RefreshStatus;
                }
                else
                {
                    device.AddCounter(counter.Id, counter);
                    return CounterResult.OK;
                }
            }
            else
                return CounterResult.WrongId;
        }

        /// <summary>
        /// Добавляет счетчик в список счетчиков устройства.
        /// </summary>
        /// <param name="deviceId">Id устройства.</param>
        /// <param name="counter">Объект счетчика.</param>
        /// <returns>Код результата работы метода.</returns>
        public CounterResult Add(TDeviceId deviceId, ICounter<TCounter> counter)
        {
            (TCounterDevice, CounterResult) result = Get(deviceId);
            if(result.Item2 == CounterResult.OK)
                return Add(result.Item1, counter);
            else
                return result.Item2;
        }

        /// <summary>
        /// Добавляет коллекцию счетчиков в устройство.
        /// </summary>
        /// <param name="deviceId">Id устройства.</param>
        /// <param name="counters">Коллекция счетчиков.</param>
        /// <returns>Код результата работы метода.</returns>
        public IEnumerable<(TCounter, CounterResult)> Add(TDeviceId deviceId, IEnumerable<ICounter<TCounter>> counters)
        {
            List<(TCounter, CounterResult)> result = new List<(TCounter, CounterResult)>();
            (TCounterDevice, CounterResult) device = Get(deviceId);
            if(device.Item2 == CounterResult.OK)
            {
                foreach(ICounter<TCounter> counter in counters)
                {
                    // Each counter gets its own result, so one failure does not stop the rest.
                    result.Add((counter.Id, Add(device.Item1, counter)));
                }
                return result;
            }
            else
            {
                foreach(ICounter<TCounter> counter in counters)
                {
                    // Unknown device: every counter reports the device lookup result.
                    result.Add((counter.Id, device.Item2));
                }
                return result;
            }
        }

        /// <summary>
        /// Удаляет устройство со всеми его счетчиками. Счетчики удаляются с отправкой в лог
        /// факта удаления счетчика.
        /// </summary>
        /// <param name="deviceId">Id устройства.</param>
        /// <returns>Код результата работы метода.</returns>
        public CounterResult Remove(TDeviceId deviceId, bool withLog = true)
        {
            (TCounterDevice, CounterResult) device = Get(deviceId);
            // Logging happens only for a known device and before removal, while its counters can
            // still be read.
            if(device.Item2 == CounterResult.OK)
            {
                if(withLog)
                {
                    // Разошлем в лог информацию о том, что счетчики удалены.
                    foreach(ICounter<TCounter> counter in device.Item1.Counters.Values)
                    {
                        foreach(long variableId in counter.CloneVariables())
                        {
                            // One log entry per bound variable of every counter on the device.
                            Kernel.Instance.AddLog(new VirtualVariableLog(variableId));
                        }
                    }
                }
            }
            // The result comes from the dictionary removal, so an unknown device gives
            // UnknownDevice.
            if(!CountersData.Remove(deviceId))
                return CounterResult.UnknownDevice;
            else
                return CounterResult.OK;
        }

        /// <summary>
        /// Удаляет коллекцию устройств со всеми их счетчиками.
        /// </summary>
        /// <param name="deviceIds">Список Id устройств.</param>
        /// <returns>Код результата работы метода.</returns>
        public IEnumerable<(TDeviceId, CounterResult)> Remove(IEnumerable<TDeviceId> deviceIds)
        {
            List<(TDeviceId, CounterResult)> result = new List<(TDeviceId, CounterResult)>();
            foreach(TDeviceId deviceId in deviceIds)
            {
                // Every device is removed with logging on, the default.
                result.Add((deviceId, Remove(deviceId)));
            }
            return result;
        }

        /// <summary>
        /// Удаляет только переменную у счетчика.
        /// </summary>
        /// <param name="deviceId">Id устройства.</param>
        /// <param name="counterId">Id счетчика.</param>
        /// <param name="variableId">Id переменной.</param>
        /// <returns>Код результата работы метода.</returns>
        public CounterResult Remove(TDeviceId deviceId, TCounter counterId, long variableId, bool canRemoveDevice)
        {
            (TCounterDevice, CounterResult) device = Get(deviceId);
            if(device.Item2 == CounterResult.OK)
                return Remove(device.Item1, counterId, variableId, canRemoveDevice);
            else
                return device.Item2;
        }
        /// <summary>
        /// Удаляет коллекцию счетчиков из конкретного устройства.
        /// </summary>
        /// <param name="deviceId">Id устройства.</param>
        /// <param name="counters">Коллекция кортежей Id(TCounter) + Variables Id(long) счетчика.</param>
        /// <returns>Код результата работы метода.</returns>
        public IEnumerable<(TCounter, CounterResult)> Remove(TDeviceId deviceId, IEnumerable<(TCounter, long)> counters, bool canRemoveDevice)
        {
            List<(TCounter, CounterResult)> result = new List<(TCounter, CounterResult)>();
            (TCounterDevice, CounterResult) device = Get(deviceId);
            if(device.Item2 == CounterResult.OK)
            {
                foreach((TCounter, long) counter in counters)
                {
                    result.Add((counter.Item1, Remove(device.Item1, counter.Item1, counter.Item2, canRemoveDevice)));
                }
                return result;
            }
            else
            {
                foreach((TCounter, long) counter in counters)
                {
                    result.Add((counter.Item1, device.Item2));
                }
                return result;
            }
        }

        /// <summary>
        /// Обновляет свойства объекта устройства по переданному объекту устройства. Его Id остается
        /// прежним, только свойства счетчиков изменяются или заменяются с их удалением.
        /// </summary>
        /// <param name="device">Объект устройства.</param>
        /// <param name="counter">Объект счетчика.</param>
        /// <returns>Код результата работы метода.</returns>
        private CounterResult Update(TCounterDevice device, ICounter<TCounter> counter)
        {
            // Update only replaces an existing counter; an unknown id returns UnknownCounter.
            if(device.Counters.ContainsKey(counter.Id))
            {
                ICounter<TCounter> tempCounter = Get(device, counter.Id).Item1;
                // The old counter's variable bindings are copied onto the new counter first, so
                // replacing it keeps them.
                long[] validVariableIds = tempCounter.CloneVariables();
                foreach(long variableId in validVariableIds)
                {
                    counter.AddVariable(variableId);
                }
                // Variable id 0 with canRemoveDevice false is passed to drop the old counter so
                // Add can insert the new one under the same id.
                CounterResult result = Remove(device, counter.Id, 0, false);
                if(result == CounterResult.OK)
                    result = Add(device, counter);

                // The current value is pushed to the bound variables even when removal or adding
                // failed.
                SetCounterVariable(counter);

                return result;
            }
            return CounterResult.UnknownCounter;
        }

        /// <summary>
        /// Обновляет свойства объекта устройства по переданному объекту устройства, только если устройство существует,
        /// в противном случае возвращает нулевой объект с кодом результата UnknownDevice.
        /// </summary>
        /// <param name="deviceId">Id устройства.</param>
        /// <param name="counter">Новые параметры устройства.</param>
        /// <returns>Код результата работы метода.</returns>
        public CounterResult Update(TDeviceId deviceId, ICounter<TCounter> counter)
        {
            (TCounterDevice, CounterResult) result = Get(deviceId);
            if(result.Item2 == CounterResult.OK)
            {
                return Update(result.Item1, counter);
            }
            return result.Item2;
        }

        /// <summary>
        /// Обновляет свойства объектов счетчиков переданных в коллекцию.
        /// </summary>
        /// <param name="deviceId">Id устройства.</param>
        /// <param name="counters">Коллекция обновленных объектов счетчиков.</param>
        /// <returns>Код результата работы метода.</returns>
        public IEnumerable<(TCounter, CounterResult)> Update(TDeviceId deviceId, IEnumerable<ICounter<TCounter>> counters)
        {
            List<(TCounter, CounterResult)> result = new List<(TCounter, CounterResult)>();
            (TCounterDevice, CounterResult) device = Get(deviceId);
            if(device.Item2 == CounterResult.OK)
            {
                List<ICounter<TCounter>> _countersRemove = new List<ICounter<TCounter>>();
                // Counters on the device missing from the new set are collected before updating,
                // so their bindings can be dropped after.
                foreach(ICounter<TCounter> counter in device.Item1.Counters.Values)
                {
                    if(!counters.Any(c => c.Id.Equals(counter.Id)))
                    {
                        _countersRemove.Add(counter);
                    }
                }
                foreach(ICounter<TCounter> counter in counters)
                {
                    result.Add((counter.Id, Update(device.Item1, counter)));
                }
                // Удаляем привязку переменных у неперезаписанных значений
                DeleteCounterBinding(_countersRemove);
                return result;
            }
            else
            {
                foreach(ICounter<TCounter> counter in counters)
                {
                    result.Add((counter.Id, device.Item2));
                }
                return result;
            }
        }

        /// <summary>
        /// Обновляет, динамическое значение счетчика
        /// </summary>
        /// <param name="deviceId">Id устройства.</param>
        /// <param name="counterId">Id счетчика</param>
        /// <param name="variableId">Id переменной</param>
        /// <returns>Код результата работы метода.</returns>
        public CounterResult Refresh(TDeviceId deviceId, TCounter counterId, long variableId)
        {
            (ICounter<TCounter> counter, CounterResult result) = Get(deviceId, counterId);
            if(result == CounterResult.OK)
            {
                // Writes the counter's current value to the given variable, which need not be
                // bound to the counter.
                _variables.SetVariable(variableId, counter.Value);
                return CounterResult.OK;
            }
            return result;
        }

        /// <summary>
        /// Writes the counter's value to every variable bound to it.
        /// </summary>
        public void SetCounterVariable(ICounter<TCounter> counter)
        {
            long[] variables = counter.CloneVariables();

            var variableValue = counter.Value;

            foreach(long variable in variables)
            {
                _variables.SetVariable(variable, variableValue);
            }
        }
        /// <summary>
        /// Collects all variables bound to the given counters and unbinds them in a single call; an
        /// empty set makes no call.
        /// </summary>
        public void DeleteCounterBinding(IEnumerable<ICounter<TCounter>> countersRemove)
        {
            List<long> variablesRemove = new List<long>();

            foreach(ICounter<TCounter> counter in countersRemove)
            {
                long[] variables = counter.CloneVariables();
                var variableValue = counter.Value;
                foreach(long variable in variables)
                {
                    variablesRemove.Add(variable);
                }
            }

            variablesRemove.Distinct();

            if(variablesRemove.Count > 0)
                _variables.DeleteCounterBinding<long>(variablesRemove);
        }

        /// <summary>
        /// Only positive variable ids are reset; zero and negative ids are skipped, and an empty
        /// list makes no call.
        /// </summary>
        public void ResetCounterValue(IEnumerable<long> variablesReset)
        {
            List<long> refreshList = new List<long>();

            foreach(long variable in variablesReset)
            {
                if(variable > 0)
                    refreshList.Add(variable);
            }
            refreshList.Distinct();
            if(refreshList.Count > 0)
                _variables.ResetVariableValue<long>(refreshList);
        }
    }
}
