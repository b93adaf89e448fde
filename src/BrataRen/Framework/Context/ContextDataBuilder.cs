/*
 * Fluent step returned by ContextBuilder.BeginContext. PutData and RemoveData forward to the
 * shared Context under the stored context name and return this builder, and EndContext hands back
 * the originating ContextBuilder so another context can be started.
 */
namespace BrataRen.Framework.Context
{
	public class ContextDataBuilder
	{
		private ContextBuilder contextBuilder;
		private Context context;
		private string contextName;
		
		public ContextDataBuilder(ContextBuilder contextBuilder,string contextName, Context context)
		{
			this.contextBuilder = contextBuilder;
			this.contextName = contextName;
			this.context = context;	
		}
		
		public ContextDataBuilder PutData(string dataKey,object data, bool updateIfExists = false){
			context.PutData(contextName,dataKey,data, updateIfExists);
			return this;
		}
		
		public ContextDataBuilder RemoveData(string dataKey){
			context.RemoveData(contextName,dataKey);
			return this;
		}
		
		public ContextBuilder EndContext(){
			return contextBuilder;
		}		
	}
}
