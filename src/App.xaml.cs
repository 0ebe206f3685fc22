namespace ObnoDor
{
    using System.Windows;

    public partial class App : Application
    {
    }
}
