// Resource ids of Resources/, as aapt numbers them and a Xamarin project keeps them; only the
// ids the code uses.
namespace ValvoTec.Droid
{
    public partial class Resource
    {
        public partial class Layout
        {
            public const int Tabbar = 0x7f040000;
            public const int Toolbar = 0x7f040001;
        }
    }
}
