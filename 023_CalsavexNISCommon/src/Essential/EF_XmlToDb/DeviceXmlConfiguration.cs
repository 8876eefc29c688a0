namespace Calsavex.NIS.Common.Essential.EF_XmlToDb
{
    // настройки устройства
    public class DeviceXmlConfiguration : XmlConfiguration
    {
        // for compatibility with database
    }

    // Привязка видов анимации к иконкам
    public class SlidableBarXml : XmlConfiguration
    {
        // for compatibility with database
    }

    // триггеры
    public class TriggerXml : XmlConfiguration
    {
        // for compatibility with database
    }

    // временные+логи фильтры
    public class TimeFilterXml : XmlConfiguration
    {
        // for compatibility with database
    }

    //приоритеты объектов
    public class AppObjectsPrioritiesXml : XmlConfiguration
	{
        // for compatibility with database
    }

    /// <summary>
    /// Each subclass only gives the shared Id/Name/Content/Type shape its own type, so each can get
    /// its own DbSet. These classes add no members.
    /// </summary>
    public class AlarmBarFiltersXml : XmlConfiguration
	{
        // for compatibility with database
	}

    // список пользователей
    public class PersonsXml : XmlConfiguration
    {
        // for compatibility with database
    }

    // фильтры
    public class FilterXml : XmlConfiguration
    {
        // for compatibility with database
    }

    //группы
    public class GroupWithUsersXml : XmlConfiguration
    {
        // for compatibility with database
    }

    // панели
    public class PanelXml : XmlConfiguration
    {
        // for compatibility with database
    }

    public class VariablesXml : XmlConfiguration
    {
        // for compatibility with database
    }

    public class ScheduleXml : XmlConfiguration
    {
        // for compatibility with database
    }

    public class ActionTriggersXml : XmlConfiguration
    {
        // for compatibility with database
    }

    public class VirtualZoneCompositionsXml : XmlConfiguration
    {
        // for compatibility with database
    }

    public class CategoryAssignedElementsXml : XmlConfiguration
    {
    }

    public class LogCategoriesXml : XmlConfiguration
    {
    }
}
