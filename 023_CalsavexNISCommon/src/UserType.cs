namespace Calsavex.NIS.Common
{
   /// <summary>
   /// Admin is 0, so a default-initialised UserType is Admin, not User.
   /// </summary>
   public enum UserType
   {
      Admin=0,
      Manager=1,
      User=2,
      None,
      [System.Xml.Serialization.XmlIgnore] Administrator = Admin,
      [System.Xml.Serialization.XmlIgnore] ADMIN = Admin,
      [System.Xml.Serialization.XmlIgnore] SuperAdmin = Admin,
      [System.Xml.Serialization.XmlIgnore] AdministratorHCD = Admin,
      [System.Xml.Serialization.XmlIgnore] MANAGER = Manager,
      [System.Xml.Serialization.XmlIgnore] USER = User,
      [System.Xml.Serialization.XmlIgnore] Basic = User,
      [System.Xml.Serialization.XmlIgnore] Operator = User,
      Client = 4,
      Integrator = 5,
      Tenant = 6
   }
}
