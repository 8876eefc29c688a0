/*
 * Returns a configuration of type T: a fresh default from its parameterless constructor when
 * forceDefault is true, otherwise whatever Loader loads using syncRoot.
 */
namespace Calsavex.NIS.Common
{
    public class ConfigurationFactory<T> : IInstanceFactory<T> where T : new()
    {
        #region IInstanceFactory<T> Implementation
        public T CreateInstance(object syncRoot, bool forceDefault)
        {
            var result = default(T);

            if (forceDefault)
            {
                result = new T();
            }
            else
            {
                result = Loader.Load<T>(syncRoot);
            }
            return result;
        }
        #endregion
    }
}
