/*
 * Code-behind for a page that implements IPage through LoadAll and UnloadAll; its constructor
 * builds the XAML content through InitializeComponent.
 */
using MManager.Models;
using MManager.Remote.ServerInterfaces;
using MManager.Remote.StationInterfaces;
using MShared.Common;
using System.CodeDom.Compiler;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Markup;
using OpenCvSharp;

namespace MManager.Pages.CableEnderDetection
{
    /// <summary>
    /// 电缆终端识别
    /// </summary>
    public partial class CableEnderDetectionPage : Page, IPage
    {

        /// <summary>
        /// The as cast yields null when the application's main window is not a MainWindow, so
        /// callers must check the result.
        /// </summary>
        private MainWindow win => Application.Current.MainWindow as MainWindow;

        public CableEnderDetectionPage() {
            InitializeComponent();
        }

        public void LoadAll() {
        }

        public void UnloadAll() {
        }
    }
}
