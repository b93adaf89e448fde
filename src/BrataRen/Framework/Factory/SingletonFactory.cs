/*
 * Factory whose Init, after the base Init, adds every instance from the initializer's GetAllData
 * under that instance's own singleton key. Init hides rather than overrides the base method, so
 * calling it through an AbstractFactory reference skips this seeding.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Factory
{
    public class SingletonFactory : AbstractFactory<string, ISingletonInstance>
    {
        public SingletonFactory(IFactoryInitalizer<ISingletonInstance> i_initializer)
        {
            this.initializer = i_initializer;
            this.instanceFactory = true;
        }

        public new bool Init(bool i_storeAsSingleton = false)
        {
            bool success = base.Init(i_storeAsSingleton);
            if (success)
            {
                List<ISingletonInstance> instanceList = initializer.GetAllData();
                foreach (ISingletonInstance instance in instanceList)
                {
                    Add(instance.GetSingletonKey(), instance);
                }
            }
            return success;
        }
    }
}
