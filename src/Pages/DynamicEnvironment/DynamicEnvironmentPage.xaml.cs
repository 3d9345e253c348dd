/*
 * Code-behind for a page implementing IPage through LoadAll and UnloadAll; the constructor builds
 * its XAML content through InitializeComponent.
 */
using MShared.Common;
using System.CodeDom.Compiler;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Media.Media3D;

namespace MManager.Pages.DynamicEnvironment
{
    /// <summary>
    /// 动环监测
    /// </summary>
    public partial class DynamicEnvironmentPage : Page, IPage
    {
        /// <summary>
        /// The as cast yields null when the main window is not a MainWindow.
        /// </summary>
        private MainWindow win => Application.Current.MainWindow as MainWindow;

        public DynamicEnvironmentPage() {
            InitializeComponent();
        }

        public void LoadAll() {
        }

        public void UnloadAll() {
        }
    }
}
