// Stand-in for the Windows CE forms library (Microsoft.WindowsCE.Forms): the device's notification
// bubble. The desktop has no such bubble; this class only keeps the members the forms set.
namespace Microsoft.WindowsCE.Forms
{
    public class Notification : System.ComponentModel.Component
    {
        public string Text { get; set; }
    }
}
