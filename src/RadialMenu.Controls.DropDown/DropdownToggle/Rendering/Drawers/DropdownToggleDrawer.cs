/*
 * Paints a dropdown toggle onto a Skia canvas: a rounded fill in the animated fill colour, an
 * optional border, left-aligned text cut to fit with an ellipsis, and a triangular arrow near the
 * right edge. All theme sizes are scaled through the screen scale service before use, and the
 * rectangle starts at the origin, matching the path built by DropDownTogglePathBuilder. The arrow
 * angle comes from the element's ArrowRotation property, so each frame of the open or close
 * animation redraws it turned about its own centre.
 */
using System;

using Eto.Drawing;

using RadialMenu.Controls.Base.Rendering.Drawers;
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.DropDown.DropdownToggle.Models;
using RadialMenu.Controls.DropDown.Shared.Models;

using SkiaSharp;
namespace RadialMenu.Controls.DropDown.DropdownToggle.Rendering.Drawers
{
    internal class DropdownToggleDrawer : DrawerBase<DropdownToggleElement>
    {
        public override bool Draw(SKCanvas renderTarget)
        {
            base.Draw(renderTarget);
            DropDownToggleTheme toggleTheme = Element.DropdownTheme.Toggle;
            DropDownTheme dropdownTheme = Element.DropdownTheme;
            Color fillEtoColor = Element.GetProperty<Color>(DropdownToggleElement.AnimationProperties.FillColor);
            // The animated opacity is clamped to 0..255 before the byte cast, so 300.7 becomes 255
            // and -4 becomes 0; it only sets the border alpha, while the text and arrow are drawn
            // opaque.
            byte opacity = (byte)Math.Clamp((int)Element.GetProperty<float>(DropdownToggleElement.AnimationProperties.Opacity), 0, 255);
            float scaledWidth = _ScreenScaleService.ScaleValue(Element.Width);
            float scaledHeight = _ScreenScaleService.ScaleValue(Element.Height);
            float scaledCornerRadius = _ScreenScaleService.ScaleValue(toggleTheme.CornerRadius);
            float scaledBorderWidth = _ScreenScaleService.ScaleValue(dropdownTheme.BorderWidth);
            float scaledTextSize = _ScreenScaleService.ScaleValue(dropdownTheme.TextSize);
            float scaledPadding = _ScreenScaleService.ScaleValue(toggleTheme.PaddingHorizontal);
            float scaledArrowSize = _ScreenScaleService.ScaleValue(toggleTheme.ArrowSize);
            SKRect rect = new SKRect(0, 0, scaledWidth, scaledHeight);
            using (SKPath fillPath = new SKPath())
            {
                fillPath.AddRoundRect(rect, scaledCornerRadius, scaledCornerRadius);
                using SKPaint fillPaint = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    IsAntialias = true,
                    FilterQuality = SKFilterQuality.High,
                    Color = fillEtoColor.ToSKColor()
                };
                RenderTarget.DrawPath(fillPath, fillPaint);
            }

            if (scaledBorderWidth != 0f)
            {
                // Theme colour channels are 0..1 floats and are scaled to 0..255 here, so 0.5
                // gives 127.
                Color borderEtoColor = Color.FromArgb((int)(dropdownTheme.BorderColor.R * 255f), (int)(dropdownTheme.BorderColor.G * 255f), (int)(dropdownTheme.BorderColor.B * 255f), opacity);
                using SKPaint borderPaint = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    FilterQuality = SKFilterQuality.High,
                    IsAntialias = true,
                    Color = borderEtoColor.ToSKColor(),
                    StrokeWidth = scaledBorderWidth
                };
                RenderTarget.DrawRoundRect(rect, scaledCornerRadius, scaledCornerRadius, borderPaint);
            }

            if (!string.IsNullOrEmpty(Element.Text))
            {
                Color textEtoColor = Color.FromArgb((int)(dropdownTheme.TextColor.R * 255f), (int)(dropdownTheme.TextColor.G * 255f), (int)(dropdownTheme.TextColor.B * 255f), 255);
                using SKPaint textPaint = new SKPaint()
                {
                    Color = textEtoColor.ToSKColor(),
                    IsAntialias = true,
                    TextSize = scaledTextSize,
                    Typeface = SKTypeface.Default
                };
                // The text box leaves the left padding, then reserves the arrow width plus another
                // padding on the right; a width of 120 with padding 8 and arrow 10 gives 120 - 8 -
                // 18 = 94 for the text.
                var rightPadding = scaledArrowSize + scaledPadding; // Space for arrow + padding
                var availableWidth = rect.Width - scaledPadding - rightPadding;
                string displayText = TruncateTextWithEllipsis(Element.Text, availableWidth, textPaint);
                float textX = rect.Left + scaledPadding;
                // Places the baseline so the text sits roughly centred: half the height plus half
                // the text size, lifted by the descent; height 30, size 14 and descent 3 give a
                // baseline at 19.
                float textY = rect.Top + (scaledHeight / 2) + (textPaint.TextSize / 2) - textPaint.FontMetrics.Descent;
                RenderTarget.DrawText(displayText, textX, textY, textPaint);
            }

            DrawArrowIndicator(scaledArrowSize, rect, scaledPadding, opacity);
            return true;
        }

        /// <summary>
        /// Returns the text unchanged when it fits, only "..." when even the ellipsis does not fit,
        /// and otherwise the longest prefix that fits with "..." appended.
        /// </summary>
        private string TruncateTextWithEllipsis(string text, float availableWidth, SKPaint paint)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            // Check if text fits without truncation
            var textWidth = paint.MeasureText(text);
            if (textWidth <= availableWidth)
                return text;

            // Need to truncate - find the longest substring that fits with ellipsis
            const string ellipsis = "...";
            var ellipsisWidth = paint.MeasureText(ellipsis);

            if (ellipsisWidth >= availableWidth)
                return ellipsis; // Not enough space even for ellipsis

            // Binary search for the longest text that fits with ellipsis
            int left = 0;
            int right = text.Length;
            string result = ellipsis;

            // A prefix of left characters plus the ellipsis is known to fit, and right bounds the
            // longest prefix still possible. The upper midpoint keeps the loop moving when the two
            // differ by one: left 4 and right 5 test mid 5, and the loop ends either way.
            while (left < right)
            {
                int mid = (left + right + 1) / 2;
                string testText = text.Substring(0, mid) + ellipsis;
                var testWidth = paint.MeasureText(testText);

                if (testWidth <= availableWidth)
                {
                    result = testText;
                    left = mid;
                }
                else
                {
                    right = mid - 1;
                }
            }

            return result;
        }

        private void DrawArrowIndicator(float arrowSize, SKRect rect, float scaledPadding, byte opacity)
        {
            var theme = Element.DropdownTheme;
            // The arrow occupies a square of side arrowSize that ends one padding inside the right
            // edge and is centred vertically.
            var arrowLeft = rect.Right - scaledPadding - arrowSize;
            var arrowCenterY = rect.Top + (rect.Height / 2);
            var rotation = Element.GetProperty<float>(DropdownToggleElement.ArrowAnimationProperties.ArrowRotation);

            // Arrow color with full opacity for good contrast
            var arrowColor = Color.FromArgb(
                (int)(theme.TextColor.R * 255),
                (int)(theme.TextColor.G * 255),
                (int)(theme.TextColor.B * 255),
                255 // Full opacity
            );

            using var arrowPaint = new SKPaint()
            {
                Style = SKPaintStyle.Fill,
                IsAntialias = true,
                Color = arrowColor.ToSKColor()
            };

            // Save the current canvas state
            RenderTarget.Save();

            // Translate to the arrow's center
            var centerX = arrowLeft + arrowSize / 2;
            // Translating to the arrow centre, rotating and translating back turns the canvas
            // about that centre; the Save before and the Restore after keep this transform from
            // affecting later drawing.
            var centerY = arrowCenterY;
            
            // Apply rotation around the center
            RenderTarget.Translate(centerX, centerY);
            // Skia turns positive degrees clockwise on screen, so -90 in the closed state points
            // the downward triangle to the right, and 0 when open leaves it pointing down.
            RenderTarget.RotateDegrees(rotation);
            RenderTarget.Translate(-centerX, -centerY);

            // Create arrow path for downward pointing arrow
            using (var arrowPath = new SKPath())
            {
                // The triangle is wider than the square and centred on it; an arrowSize of 8 gives
                // width 12 and height 5.6, so the base corners sit 2 units outside each side.
                var width = arrowSize * 1.5f; // Make it a bit wider horizontally
                var height = arrowSize * 0.7f; // Thin vertically

                // Arrow points (pointing down)
                var points = new[]
                {
                    new SKPoint(arrowLeft + (arrowSize - width) / 2f, arrowCenterY - height / 2f),     // Left point
                    new SKPoint(arrowLeft + (arrowSize - width) / 2f + width, arrowCenterY - height / 2f), // Right point
                    new SKPoint(arrowLeft + arrowSize / 2, arrowCenterY + height / 2)            // Bottom point
                };

                arrowPath.MoveTo(points[0]);
                arrowPath.LineTo(points[1]);
                arrowPath.LineTo(points[2]);
                arrowPath.Close();

                RenderTarget.DrawPath(arrowPath, arrowPaint);
            }

            // Restore the canvas state
            RenderTarget.Restore();
        }
    }
}
