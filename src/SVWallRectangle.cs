using System;
using System.Windows.Media;
using System.Windows.Shapes;

namespace spacedeskVideoWallSettings
{
    /// <summary>
    /// Maps wall and client pixel sizes onto the preview rectangles.
    /// </summary>
    class SVWallRectangle
    {
        /// Function Name: PublicAdjust
        /// 
        /// Adjust wall rectangle size automatically through calculation when user changing the wall size to higher value.
        /// Function Param: Rectangle WallRect,
        ///                 string strWallWidth,
        ///                 string strWallHeight
        /// 
        /// Function Return: N/A
        ///
        public void Adjust(Rectangle WallRect,
                           string strWallWidth,
                           string strWallHeight)
        {
            // Reset to the default size first so that repeated calls do not compound.
            WallRect.Width = SVConstants.SP_CONST_VALUE_DEFAULT_RECT_WALL_WIDTH;
            WallRect.Height = SVConstants.SP_CONST_VALUE_DEFAULT_RECT_WALL_HEIGHT;
            int ParseValue;

            //Calculate rectange's width
            if (int.TryParse(strWallWidth, out ParseValue) && ParseValue != SVConstants.SP_CONST_VALUE_DEFAULT_WALL_WIDTH)
            {
                // Any width other than the default, smaller or larger, scales in proportion. Twice
                // the default wall width doubles the rectangle, capped at 270. Unparsable text
                // keeps the default.
                double WidthValue = ((ParseValue * WallRect.Width) / SVConstants.SP_CONST_VALUE_DEFAULT_WALL_WIDTH);
                WallRect.Width = (WidthValue > 270) ? 270 : WidthValue;
            }

            //Calculate rectagle's height
            if (int.TryParse(strWallHeight, out ParseValue) && ParseValue != SVConstants.SP_CONST_VALUE_DEFAULT_WALL_HEIGHT)
            {
                double HeightValue = ((ParseValue * WallRect.Height) / SVConstants.SP_CONST_VALUE_DEFAULT_WALL_HEIGHT);
                // Height follows the same rule, capped at 180.
                WallRect.Height = (HeightValue > 180) ? 180 : HeightValue;
            }
        }

        /// Function Name: PublicDimensionCalculate
        /// 
        /// Calculate width/height of wall. 
        /// Function Param: string strClientDimensionValue - The client diemension value.
        /// string strWallDimension - The wall width/height value.
        /// double RectDimension - The rectangle width/height diemnsion value.
        /// 
        /// Function Return: The width/height of wall.
        /// 
        public float DimensionCalculate(string strClientDimensionValue, 
                                        string strWallDimension, 
                                        double RectDimension)
        {
            int ClientPixel;
            int WallPixel;

            if (false == int.TryParse(strClientDimensionValue, out ClientPixel))
            {
                return 0;
            }

            if (false == int.TryParse(strWallDimension, out WallPixel))
            {
                return 0;
            }

            // Returns RectDimension * ClientPixel / WallPixel. For example, client 1920, wall 3840
            // and rectangle 200 give 100. Unparsable input returns 0.
            float FactorRect = Convert.ToSingle(WallPixel) / Convert.ToSingle(ClientPixel);

            // Float division does not throw. A client value of 0 gives 0, and a wall value of 0
            // with a nonzero rectangle gives infinity.
            return Convert.ToSingle(RectDimension) / FactorRect;    
        }

        /// Function Name: PublicClientRectCreate
        /// 
        /// Create a client rectangle. 
        /// Function Param: float width - The width of client rectangle.
        /// float height - The height of client rectangle.
        /// bool IsConnected - The client is connected or not.
        /// 
        /// Function Return: Client rectangle.
        /// 
        public Rectangle ClientRectCreate(float width, 
                                          float height,
                                          bool IsConnected)
        {
            Rectangle rcClient = new Rectangle { Width = width, Height = height };

            SolidColorBrush FillRectColor = new SolidColorBrush(true == IsConnected ? Colors.Green : Colors.DimGray);
            rcClient.Stroke = System.Windows.Media.Brushes.White;
            rcClient.StrokeThickness = 1.5;
            rcClient.Fill = FillRectColor;
            // Drawn half transparent.
            rcClient.Opacity = 50.0 / 100.0;
            System.Windows.Controls.Panel.SetZIndex(rcClient, 0);
            rcClient.ClipToBounds = true;
            return rcClient;
        }

        /// Function Name: PublicClientRectOriginCalculate
        ///
        /// Calculate the left/top origin of the client rectangle. 
        /// Function Param: object RegValueOrigin - The left value of origin of client.
        /// string strWallDimension - The width/height value of the wall.
        /// double RectDimension - The width/height value of the wall rectange.
        ///
        /// Function Return: The left/top of origin of client rectangle.
        ///
        public double ClientRectOriginCalculate(object RegValueOrigin, 
                                                string strWallDimension, 
                                                double RectDimension)
        {
            double ClientRectOrigin = 0;
            int WallPixel;
                    
            // The origin maps the same way, so 1920 on a 3840 wall with a 200 rectangle gives 100.
            // A null registry value places the rectangle at 0.
            if (null != RegValueOrigin)
            {
                // WallPixel stays 0 when parsing fails, and the double division then gives
                // infinity or NaN.
                int.TryParse(strWallDimension, out WallPixel);
                ClientRectOrigin = (Convert.ToDouble(RegValueOrigin) * RectDimension) / WallPixel;
            }

            return ClientRectOrigin;
        }

        /// Function Name: PublicClientRectRotate
        ///
        /// Rotate the rectangle based on the given angle from Videowall Registry. 
        /// Function Param: Rectangle rcClient - Rectangle object that specified client.
        /// object RegValueAngle - The registry value of angle.
        ///
        /// Function Return: N/A
        ///
        public void ClientRectRotate(Rectangle rcClient, 
                                     object RegValueAngle)
        {
            if (null != RegValueAngle)
            {
                // Only positive angles rotate. Zero, negative or null angles leave any existing
                // RenderTransform in place.
                if (0 < Convert.ToDouble(RegValueAngle))
                {
                    // Negated so the angle turns counterclockwise, since a positive WPF
                    // RotateTransform turns clockwise. The pivot is the top-left corner.
                    RotateTransform newTran = new RotateTransform(-Convert.ToDouble(RegValueAngle), 0, 0);
                    rcClient.RenderTransform = newTran;
                }
            }
        }
    }
}
