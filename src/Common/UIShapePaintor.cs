using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MManager.Common;

/// <summary>
/// 图形绘制器类
/// 负责在 Canvas 上绘制和管理矢量图形（矩形、椭圆等）
/// 使用 Path 控件和几何数据（Geometry）描述图形形状
/// </summary>
internal class UIShapePaintor
{
    /// <summary>
    /// 支持的图形类型枚举
    /// </summary>
    public enum Shape
    {
        None, Ellipse, Rectangle
    }

    private readonly System.Windows.Shapes.Path path;

    /// <summary>
    /// 初始化图形绘制器
    /// </summary>
    public UIShapePaintor(System.Windows.Shapes.Path path)
    {
        this.path = path;
    }

    /// <summary>
    /// 根据指定的起点和终点绘制图形
    /// </summary>
    /// <param name="shape">要绘制的图形类型</param>
    /// <param name="from">起始点坐标</param>
    /// <param name="to">结束点坐标</param>
    public bool Draw(Shape shape, Point from, Point to)
    {
        // Shape.None leaves the path unchanged and returns false.
        switch (shape)
        {
            case Shape.Ellipse:
                return this.DrawEllipse(from, to);
            case Shape.Rectangle:
                return this.DrawRect(from, to);
        }

        return false;
    }

    /// <summary>
    /// 根据起点和终点计算矩形区域
    /// 自动计算正确的左上角和宽高，支持任意方向拖拽
    /// </summary>
    /// <param name="from">起始点</param>
    /// <param name="to">结束点</param>
    /// <returns>计算后的矩形区域</returns>
    public static Rect GetRect(Point from, Point to)
    {
        // 取两点中最小的 X 和 Y 坐标作为左上角
        var sPoint = new Point(Math.Min(from.X, to.X), Math.Min(from.Y, to.Y));
        // For example, from (10,50) to (30,20) gives Rect(10,20,20,30), whichever way the drag
        // went.
        return new Rect(sPoint.X, sPoint.Y, Math.Abs(to.X - from.X), Math.Abs(to.Y - from.Y));
    }

    /// <summary>
    /// 绘制矩形
    /// 使用 SVG 路径数据格式描述矩形的形状
    /// 路径命令：M(起点) L(直线到) Z(闭合路径)
    /// </summary>
    private bool DrawRect(Point from, Point to)
    {
        var rect = GetRect(from, to);
        // 矩形路径定义：起点(0,0) -> (X,0) -> (X,Y) -> (0,Y) -> 起点
        // The path text takes '.' decimals whatever the user's culture, as the geometry parser reads it.
        var geoData = string.Format(CultureInfo.InvariantCulture, "M 0,0 L{0},0 {0},{1} 0,{1}Z", rect.Width, rect.Height);
        path.Data = (Geometry)TypeDescriptor.GetConverter(typeof(Geometry)).ConvertFrom(geoData);
        Canvas.SetLeft(path, rect.Location.X);
        Canvas.SetTop(path, rect.Location.Y);
        path.Fill = null;  // 透明填充
        return true;
    }

    /// <summary>
    /// 绘制椭圆
    /// 使用 SVG 椭圆弧段（Arc）命令描述椭圆形状
    /// </summary>
    private bool DrawEllipse(Point from, Point to)
    {
        var rect = GetRect(from, to);
        // 椭圆路径：从(0,a)出发，画弧到(0,b)，用弧命令 A
        var geoData = string.Format(CultureInfo.InvariantCulture, "M 0,{0:F1} A{1:F1},{0:F1} 0 1 1 0,{2:F1}Z", 
            rect.Height / 2d, rect.Width / 2d, rect.Height / 2d + 1d);
        path.Data = (Geometry)TypeDescriptor.GetConverter(typeof(Geometry)).ConvertFrom(geoData);
        Canvas.SetLeft(path, rect.Location.X);
        Canvas.SetTop(path, rect.Location.Y);
        path.Fill = null;  // 透明填充
        return true;
    }
}
