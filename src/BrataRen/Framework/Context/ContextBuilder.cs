namespace BrataRen.Framework.Context
{
	/// <summary>
	/// <code>ContextBuilder</code> provides a helper mechanism to build context programmatically.
	/// 
	/// This class must be used for building context in your code. By this way, we are hiding 
	/// the complexity of building context.
	/// 
	/// To interact with ContextBuilder, we have used variable argument techniques. 
	/// First variable must contains name(key) of the context as a <code>System.String</code>.
	/// Second argument will be the context data (a data structure which contains path/server_path, local file path, etc...)
	/// As a third argument, there will be a optional flag which will define if we need to overwrite current context data with the second argument (key,value) pair.
	/// 
	/// Example usage:
	///
	///	ContextBuilder ctxBuilder=new ContextBuilder();
	///	
	///	ctxBuilder
	///		.BeginContext("SpineDataContextKey")
	///			.PutData("SKELETON_DATA","He/he/he")
	///			.PutData("AN_UNKNOWN_DATA","He/he/he 2")
	///			.PutData("THIS_OVERRIDES_EXISTING_DATA","He/he/he 3",true)
	///			.RemoveData("AN_UNKNOWN_DATA")
	///		.EndContext()
	///		.BeginContext("AnotherContext")
	///		....
	///		....
	/// </summary>
	public class ContextBuilder
	{
        /// <summary>
        /// Contexts are created on the shared Context singleton, so two builders using the same
        /// name write to the same context.
        /// </summary>
        public ContextBuilder() {   
        }
        
        public static ContextBuilder Create(){
            return new ContextBuilder();
        }
		
		public ContextDataBuilder BeginContext(string contextName){
			Context context = Context.GetInstance();
			// A context that already exists is kept as is, not reset.
			context.CreateContext(contextName);
			return new ContextDataBuilder(this,contextName,context);			
		}
	}
}
