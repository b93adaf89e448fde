/*
 * Keeps one process-wide store of named contexts, each a KeyValueContainer from string keys to
 * objects. GetInstance creates and initializes the store on first use, and CreateContext adds a
 * named container. PutData, GetData, RemoveData and ContainsData act only on containers that
 * already exist, so a context must be created before data is put into it. Destroy drops the shared
 * reference, so the next GetInstance starts from an empty store.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Common;


namespace BrataRen.Framework.Context
{
    public class Context
	{
		/// <summary>
		/// Null until the first GetInstance call, and null again after Destroy.
		/// </summary>
		private static Context s_instance;
		private Dictionary<string,KeyValueContainer<string,object>> contextMap;
		/// <summary>
		/// Set by Init. While it is false, PutData, RemoveData, ContainsData and HasContext do
		/// nothing or return false, but GetData does not check it.
		/// </summary>
		private bool initialized;
		
		private Context(){
            contextMap = new Dictionary<string,KeyValueContainer<string,object>>();
		}
		
		public static Context GetInstance(){
			if(s_instance==null){
				s_instance=new Context();
                s_instance.Init();      //Init the context object before use.
			}
			return s_instance;
		}

        /// <summary>
        /// Objects already holding the old instance keep using it; only later GetInstance calls see
        /// a fresh store.
        /// </summary>
        public static void Destroy(){
            if (s_instance != null)
            {
                s_instance = null;
            }
        }
		
		public void Init(){

            if (contextMap == null){ 
                contextMap = new Dictionary<string, KeyValueContainer<string,object>>();
			}

			if(!initialized){
				initialized=true;
			}				
		}
		
		public bool IsInitialized(){
			return initialized;
		}
		
		public bool CreateContext(string i_contextKey){
            return CreateContext(i_contextKey, false);
		}

        /// <summary>
        /// An existing key is left untouched unless the override flag is set. With the flag, its
        /// container is replaced by a new empty one and its data is lost. A null or empty key adds
        /// nothing.
        /// </summary>
        public bool CreateContext(string i_contextKey, bool i_forceOverrideFlag)
        {
            bool retVal = false;
            if (contextMap == null)
            {
                contextMap = new Dictionary<string, KeyValueContainer<string, object>>();
            }


            if (!string.IsNullOrEmpty(i_contextKey))
            {
                if (!contextMap.ContainsKey(i_contextKey))
                {
                    contextMap.Add(i_contextKey, new KeyValueContainer<string, object>(i_contextKey));
                }
                else {
                    if (i_forceOverrideFlag)
                    {
                        contextMap.Remove(i_contextKey);
                        contextMap.Add(i_contextKey, new KeyValueContainer<string, object>(i_contextKey));
                    }
                    
                }             

            }

            retVal = true; //Create  or override context success!
            return retVal;
        }

        public bool HasContext(string i_contextKey)
        {
            return initialized && contextMap != null ? contextMap.ContainsKey(i_contextKey) : false;
        }

		/// <summary>
		/// Returns null when either key is empty or the context does not exist; otherwise the
		/// result comes from the container's Get.
		/// </summary>
		public object GetData(string i_contextKey,string i_dataKey){
			object value=null;
			if( !string.IsNullOrEmpty(i_contextKey) &&
				!string.IsNullOrEmpty(i_dataKey) &&
				contextMap.ContainsKey(i_contextKey))
			{
				value=contextMap[i_contextKey].Get(i_dataKey);
			}
			return value;			
		}

		/// <summary>
		/// True when the context exists and the keys are valid, so the put happened.
		/// </summary>
		public bool PutData(string i_contextKey,string i_dataKey,object i_dataValue, bool i_updateIfExists = false){
			bool success=false;
			if(initialized)
			{
				if( !string.IsNullOrEmpty(i_contextKey) &&
				!string.IsNullOrEmpty(i_dataKey) &&
				contextMap.ContainsKey(i_contextKey))
				{
						contextMap[i_contextKey].Put(i_dataKey,i_dataValue, i_updateIfExists);
						success=true;
				}
				else{
					success=false;
				}
			}
			return success;
		}
		
		public void RemoveData(string i_contextKey,string i_dataKey){
			if(initialized &&
				!string.IsNullOrEmpty(i_contextKey) &&
				!string.IsNullOrEmpty(i_dataKey) &&
				contextMap.ContainsKey(i_contextKey))
			{
					contextMap[i_contextKey].Remove(i_dataKey);
			}
		}

		public bool ContainsData(string i_contextKey,string i_dataKey){
			bool retVal=false;
			if(initialized &&
				!string.IsNullOrEmpty(i_contextKey) &&
				!string.IsNullOrEmpty(i_dataKey) &&
				contextMap.ContainsKey(i_contextKey) &&
				contextMap[i_contextKey].Contains(i_dataKey)){
				
				retVal=true;
				
			}
			else{
				retVal=false;
			}
			return retVal;
		}
		
	}
}
