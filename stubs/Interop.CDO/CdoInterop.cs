// 대체 구현(stand-in): Windows 에서는 COM interop 어셈블리(CDO, ADODB)가 제공하는 형식들.
// Mono 에는 COM 활성화가 없으므로 EmailUtil.CreateCDOClient 가 빌드되도록 호출되는 멤버만 선언한다.
namespace CDO
{
    public enum CdoSendUsing
    {
        cdoSendUsingPort = 2
    }

    public interface IConfiguration
    {
        ADODB.Fields Fields { get; }
    }

    public interface Message
    {
        IConfiguration Configuration { get; }
        string Subject { get; set; }
        string From { get; set; }
        string To { get; set; }
        string TextBody { get; set; }
        object AddAttachment(string URL, string UserName, string Password);
        void Send();
    }
}

namespace ADODB
{
    public interface Field
    {
        object Value { get; set; }
    }

    public interface Fields
    {
        Field this[object Index] { get; }
        void Update();
    }
}
