// Stands in for GameSparks' GameSparks.Core.GSTypedResponse: the base of every response.
namespace GameSparks.Core
{
    public class GSTypedResponse
    {
        private GSData m_BaseData = new GSData();

        public GSData BaseData
        {
            get { return m_BaseData; }
        }

        public string JSONString
        {
            get { return m_BaseData.JSON; }
        }

        public GSData ScriptData
        {
            get { return m_BaseData.GetGSData("scriptData"); }
        }

        public bool HasErrors
        {
            get { return m_BaseData.ContainsKey("error"); }
        }

        public GSData Errors
        {
            get { return m_BaseData.GetGSData("error"); }
        }

        internal void _SetData(GSData data)
        {
            m_BaseData = data;
        }
    }
}
