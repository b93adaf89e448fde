/*
 * Static registry mapping string keys to IFactory instances. Register replaces an existing entry
 * by default, Get returns null for an unknown or null key, and Clear removes every entry without
 * calling Destroy on it.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Factory
{
	public class FactoryContainer
	{
		private static Dictionary<string,IFactory> factoryMap;
		
		static FactoryContainer(){
			factoryMap=new Dictionary<string, IFactory>();
		}
		
		private FactoryContainer(){
			factoryMap=new Dictionary<string, IFactory>();
		}
		
		public static bool Register(string i_factoryKey,IFactory i_factoryToRegister){
            return Register(i_factoryKey, i_factoryToRegister, true);
		}
		
		public static bool Register(string i_factoryKey,IFactory i_factoryToRegister, bool i_override){
			bool success = false;
			
			if (factoryMap == null) {
                factoryMap = new Dictionary<string, IFactory> ();
			}
			
			if (i_factoryKey != null && i_factoryKey.Length > 0 && i_factoryToRegister != null) {
				// Equivalent to override or key absent: with override false, the first factory
				// registered for a key stays.
				if(i_override || (!i_override && !factoryMap.ContainsKey(i_factoryKey)))  {
					factoryMap[i_factoryKey]=i_factoryToRegister;
					success=true;
				}
			}
			return success;				
		}
		
		public static IFactory Get(string i_factoryKey){
			return factoryMap != null && i_factoryKey != null && factoryMap.ContainsKey(i_factoryKey) ? factoryMap[i_factoryKey] : null;		
		}

        public static IFactory Remove(string i_factoryKey)
		{
			// Returns the removed factory without destroying it.
			IFactory removedFactory = factoryMap[i_factoryKey];
            Remove(i_factoryKey, false);
            return removedFactory;
		}

        public static bool Remove(string i_factoryKey, bool i_destroyFactory)
        {
            bool success = false;
            if (factoryMap != null && i_factoryKey != null)
            {
                // With the destroy flag, the factory's Destroy runs before its entry leaves the
                // map.
                if (i_destroyFactory)
                {
                    IFactory toDestroy = factoryMap[i_factoryKey];
                    toDestroy.Destroy();
                }
                factoryMap.Remove(i_factoryKey);
            }
            return success;
        }

		public static void Clear(){
			if(factoryMap != null){
                // Keys are copied first because removing from a Dictionary while enumerating it
                // throws InvalidOperationException.
                List<string> keys = new List<string>(factoryMap.Keys);
                foreach (string ky in keys)
				{
					Remove(ky);
				}
			}
		}

		public static int Size(){
			return factoryMap != null ? factoryMap.Count : 0;		
		}
	}

}
