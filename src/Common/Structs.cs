/*
 * Declares the Structs class in MManager.Common, which has no members.
 */
using System.Net.Sockets;
using System.Windows.Controls;
using System.Text.Json;
using System.Windows;
using OpenCvSharp;
using System.Windows.Media.Media3D;

namespace MManager.Common
{
    public class Structs
    {
    }
}
