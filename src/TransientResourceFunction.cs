namespace OrderElicitation
{
	/// <summary> Wrapper class that is used when the data from the resource function needs to be read before the question/answers are parsed;
	/// </summary>
	public class TransientResourceFunction : ResourceFunctionInfo {

		private CertainPlfInfo scorePlf;
		private CertainPlfInfo costPlf;
		private string eventId;
		private string service;
		
		public TransientResourceFunction(string eventId, string service, CertainPlfInfo scorePlf, CertainPlfInfo costPlf) {
			this.eventId = eventId;
			this.service = service;
			this.scorePlf = scorePlf;
			this.costPlf  = costPlf;
		}
		
		public CertainPlfInfo ScorePlf
		{
			get
			{
				return scorePlf;
			}
			
		}
		public CertainPlfInfo CostPlf
		{
			get
			{
				return costPlf;
			}
			
		}
		public string EventId
		{
			get
			{
				return eventId;
			}
			
		}
		public string Service
		{
			get
			{
				return service;
			}
			
		}
	}
}
