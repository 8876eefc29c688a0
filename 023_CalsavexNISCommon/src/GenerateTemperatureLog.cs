/*
 * Writes a reading log entry for each current measured value of a set of app objects. Execute
 * resolves every id in ElementIDs through AppObjects.Instance and keeps only the objects that
 * implement IMeasurment. An AnalogInput gives one entry from its Unit and Value, while any other
 * measurement gives one entry per MeasureResult in ActualMeasureData, named by that result.
 * InsertLog puts a translated label for the unit in front of the value and adds a DeviceLog to the
 * kernel, or logs a translated communication fault instead when the object is not connected.
 */
using System;
using System.Collections.Generic;
using Calsavex.NIS.Common.Essential.MeasureData;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
  [Serializable]
  public class GenerateTemperatureLog : CommandReaction
  {
    public List<Int64> ElementIDs { get; set; }

    public GenerateTemperatureLog()
      : base()
    {
    }

    public override String Desc
    {
      get
      {
        return Translation.dictionary.Instance["Measurement"];
      }
    }

    private void InsertLog(AppObject ao, string unit, double value, string measureName = "")
    {
      string text = "";
      if (!String.IsNullOrEmpty(measureName))
      {
        text = measureName + ": ";
      }

      if (ao.IsConnected)
      {
        // Units are matched exactly: unit "hPa", value 1013 and name "In" give "In: ", then the
        // translated Pressure label, then ": 1013hPa". An unlisted unit keeps only the name prefix
        // before the value and unit.
        switch (unit)
        {
          case ("°C"):
            text += Translation.dictionary.Instance["Temperature"] + ": ";
            break;
          case ("%"):
            text += Translation.dictionary.Instance["Humidity"] + ": ";
            break;
          case ("A"):
            text += Translation.dictionary.Instance["Amperage"] + ": ";
            break;
          case ("V"):
            text += Translation.dictionary.Instance["Voltage"] + ": ";
            break;
          case ("D"):
            text += Translation.dictionary.Instance["Dew point"] + ": ";
            break;
          case ("hPa"):
            text += Translation.dictionary.Instance["Pressure"] + ": ";
            break;
          default:
            text = text ?? "";
            break;
        }

        Kernel.Instance.AddLog(new DeviceLog(LogType.Reading, ao, ao.Name, text + value.ToString() + unit, DateTime.Now, true));
      }
      else
      {
        //Offline
        text = Translation.dictionary.Instance["Communication fault (disconnected)"];
        Kernel.Instance.AddLog(new DeviceLog(LogType.Reading, ao, ao.Name, text, DateTime.Now, true));
      }
    }

    public override void Execute(object source)
    {
      // ElementIDs must be set before Execute runs; ids with no object behind them, or with no
      // measurement, are skipped.
      for (int i = 0; i < ElementIDs.Count; i++)
      {
        AppObject appobject = AppObjects.Instance.GetAppObjectById(ElementIDs[i]);

        if (appobject != null)
        {
          if (appobject is IMeasurment)
          {
            if (appobject is AnalogInput)
            {
              InsertLog((AnalogInput)appobject, ((AnalogInput)appobject).Unit, ((AnalogInput)appobject).Value);
            }
            else
            {
              IMeasurment measurment = (IMeasurment)appobject;
              if (measurment.ActualMeasureData != null)
              {
                foreach (MeasureResult result in measurment.ActualMeasureData)
                {
                  InsertLog(appobject, result.Unit, result.Value, result.Name);
                }
              }
            }
          }
        }
      }
    }
  }

}
