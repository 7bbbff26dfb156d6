/*
 * Draws pass statistics as line graphs into the texture behind this object's UI Image. Start takes
 * the stored pass whose version currPlayPass holds and turns its level records into three series.
 * Clear must run first, since it creates the white texture and X axis that DrawCurve draws onto.
 * The first two curves each get a Y axis scaled to their own peak, left then right, and later
 * curves are scaled against those axes. Each change is drawn pixel by pixel, applied, and shown
 * through a new sprite.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GraphBuilder : MonoBehaviour
{
    /// <summary>
    /// Pixels per level on the X axis, set by Clear.
    /// </summary>
    float _pixPerDimX;
    float _pixPerDimY1;
    float _pixPerDimY2;
    /// <summary>
    /// Level index just before the first X tick; labels and curve offsets count from it.
    /// </summary>
    int _startAxisX;
    /// <summary>
    /// Peaks of the curves that own the left and right Y axes.
    /// </summary>
    float _maxAxisYLeft;
    float _maxAxisYRight;
    /// <summary>
    /// Number of Y axes drawn so far, from 0 to 2.
    /// </summary>
    int _axisCountY;

    /// <summary>
    /// Strip of ten equal-width digit glyphs, '0' to '9' from left to right, as DrawNumber slices
    /// it.
    /// </summary>
    public Texture2D _fontTex;

    /// <summary>
    /// Margins in pixels: startCLX on the left and right, startCLY below the X axis, and deadZone
    /// above the plot.
    /// </summary>
    int startCLX = 40;
    int startCLY = 100;
    int deadZone = 90;

    public class Curve
    {
        public float min;
        public float max;

        public List<float> points = new List<float>();

        /// <summary>
        /// Empty input gives null; min and max start from the first value, so all-negative data
        /// keeps a negative max.
        /// </summary>
        public static Curve CreateCurve(List<float> dataList)
        {
            if (dataList.Count == 0)
                return null;

            var curve = new Curve();
            curve.min = dataList[0];
            curve.max = dataList[0];
            for (int j = 0; j < dataList.Count; j++)
            {
                curve.points.Add(dataList[j]);
                curve.min = Mathf.Min(curve.min, dataList[j]);
                curve.max = Mathf.Max(curve.max, dataList[j]);
            }
            return curve;
        }
    }

    List<Curve> _curves = new List<Curve>();

    void Start()
    {
        // Draws the pass that just ended: Stop stored it under the version currPlayPass keeps.
        var pass = BotStaistic.inst.GetPass(BotStaistic.inst.currPlayPass.version);
        // No pass stored yet: only the empty axis, with no curve (each curve brings its own Y axis).
        if (pass == null)
        {
            Clear(0, 0);
            return;
        }
        var winRatesBySteps = new List<float>();
        var loses = new List<float>();
        var winRates = new List<float>();
        // One point per level; the blue curve takes the left axis and the red loss curve the right
        // one, so the green curve is scaled against them.
        foreach (var r in pass.levelsRecord)
        {
            winRatesBySteps.Add(r.winRateBySteps);
            loses.Add(r.loseCount);
            winRates.Add(r.winRate);
        }
        Clear(pass.levelsRecord.Count, pass.levelStart);
        DrawCurve(new Color(0, 0, 1, 1), winRatesBySteps, pass.levelStart);
        DrawCurve(Color.red, loses, pass.levelStart);
        DrawCurve(Color.green, winRates, pass.levelStart);
    }

    public void BackToBot()
    {
        SceneManager.LoadScene("Bot");
    }

    /// <summary>
    /// dimX is the number of levels, each with a tick, and every bigMarkerX-th tick is long and
    /// labelled; for example, 80 levels from startAxisX 0 give bigMarkerX 10 and the labels 1, 10,
    /// 20 and so on.
    /// </summary>
    public void Clear(int dimX, int startAxisX)
    {
        _curves.Clear();
        _axisCountY = 0;
        _startAxisX = startAxisX;

        var img = GetComponent<Image>();
        // A new texture sized to the Image's rect, so all earlier curves are gone.
        Texture2D tex = new Texture2D((int)img.rectTransform.rect.width, (int)img.rectTransform.rect.height);
        FillQuad(tex, Color.white, 0, 0, tex.width, tex.height);

        _pixPerDimX = (float)GetGraphWidth() / (float)dimX;
        int bigMarkerX = Mathf.Max(dimX / 8, 1);      
        DrawCoordLines(tex, dimX, _pixPerDimX, bigMarkerX, _startAxisX);
        tex.Apply();

        img.sprite = Sprite.Create(tex, new Rect(Vector2.zero, new Vector2(tex.width, tex.height)), new Vector2(0.5f, 0.5f));
    }

    public void DrawCurve(Color color, List<float> dataList, int startAxisX = 1)
    {
        var curve = Curve.CreateCurve(dataList);
        _curves.Add(curve);

        // A curve with no points, or whose peak is zero, is still added to _curves but is not
        // drawn: it would divide by zero.
        if (curve == null || curve.max == 0)
            return;

        bool bigMarkerY = false;
        float max = curve.max;
        float amp = 1 / max;

        var img = GetComponent<Image>();
        Texture2D tex = img.sprite.texture;

        if (_axisCountY < 2)
        {
            if (_axisCountY == 0)
                _maxAxisYLeft = max;
            else
                _maxAxisYRight = max;

            // The marker step is a fifth of the peak, at least 1: a peak of 100 labels every 20,
            // and a peak of 3 labels every 1.
            DrawAxisY(tex, color, max, Mathf.Clamp((int)(max / 5), 1, 1000), _axisCountY == 0);
            _axisCountY++;
        }
        else
        {
            // For the third and later curves, a peak above both axes keeps its own scale, one at
            // or below the smaller axis uses that axis, and any other uses the larger; for
            // example, axes 100 and 12 with a peak of 60 scale against 100. No axis shows this
            // curve's scale, so its peak value is written beside it.
            float minAxisY = Mathf.Min(_maxAxisYLeft, _maxAxisYRight);
            float maxAxisY = Mathf.Max(_maxAxisYLeft, _maxAxisYRight);

            if (max > maxAxisY)
            {
            }
            else if (max <= minAxisY)
                amp = 1 / minAxisY;
            else
                amp = 1 / Mathf.Max(_maxAxisYLeft, _maxAxisYRight);

            bigMarkerY = true;
        }

        // Shifts the curve when its first level differs from the X axis start.
        int diff = startAxisX - _startAxisX;
        int x_old = 0;
        int y_old = 0;
        for (int i = 0; i < dataList.Count; ++i)
        {
            float d = dataList[i] * amp;

            // Point i sits on tick i + diff + 1, the tick that Clear labels with that level's
            // index plus one.
            int x = startCLX + (int)((i + diff + 1) * _pixPerDimX);
            int y = startCLY + (int)(d * GetGraphHeight());

            if (i > 0)
            {
                DrawLine(tex, color, x_old, y_old, x, y);
            }

            x_old = x;
            y_old = y;

            // Every point equal to the peak gets a 6 by 6 square, because FillQuad excludes the
            // upper bounds, and only the first one gets the number.
            if (dataList[i] == max)
            {
                if (bigMarkerY)
                {
                    bigMarkerY = false;
                    DrawNumber(tex, color, Mathf.RoundToInt(dataList[i]).ToString(), x, y + 5, 0, 1);
                }

                FillQuad(tex, color, x - 3, y - 3, x + 3, y + 3);
            }
        }

        tex.Apply();

        img.sprite = Sprite.Create(tex, new Rect(Vector2.zero, new Vector2(tex.width, tex.height)), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Ticks reach 4 pixels to each side of the axis when long and 2 when short; labels are centred
    /// under their tick.
    /// </summary>
    void DrawCoordLines(Texture2D tex, int dimX, float pixPerDimX, int bigMarkerX, int startAxisX)
    {
        DrawLine(tex, Color.black, startCLX, startCLY, tex.width - startCLX, startCLY);

        for (int i = 1; i <= dimX; ++i)
        {
            int x = startCLX + (int)(i * pixPerDimX);

            int y1 = startCLY - (i % bigMarkerX == 0 ? 4 : 2);
            int y2 = startCLY + (i % bigMarkerX == 0 ? 4 : 2);

            DrawLine(tex, Color.black, x, y1, x, y2);

            if (i % bigMarkerX == 0 || i == 1)
                DrawNumber(tex, Color.black, (startAxisX + i).ToString(), x, y2 - 10, 0, -1);
        }
    }

    /// <summary>
    /// Draws one tick per whole unit up to dimY. Labels every bigMarkerY units sit outside the
    /// axis: right-aligned on the left axis, left-aligned on the right one.
    /// </summary>
    void DrawAxisY(Texture2D tex, Color color, float dimY, int bigMarkerY, bool left)
    {
        float pixPerDimY = (float)GetGraphHeight() / dimY;

        int x = left ? startCLX : tex.width - startCLX;
        DrawLine(tex, color, x, startCLY, x, tex.height - deadZone);

        for (int j = 1; j <= dimY; ++j)
        {
            int y = startCLY + (int)(j * pixPerDimY);

            int x1 = x - (j % bigMarkerY == 0 ? 4 : 1);
            int x2 = x + (j % bigMarkerY == 0 ? 4 : 1);

            DrawLine(tex, color, x1, y, x2, y);

            if (j % bigMarkerY == 0)
                DrawNumber(tex, color, j.ToString(), x2 + (left ? -10 : 5), y, left ? -1 : 1);
        }
    }

    /// <summary>
    /// alignX 0 centres the text on x, 1 starts it at x, and -1 ends it at x; alignY 0 centres it
    /// on y, 1 puts its bottom at y, and -1 its top. The glyph column is the character minus '0',
    /// times the glyph width.
    /// </summary>
    void DrawNumber(Texture2D tex, Color color, string text, int x, int y, int alignX = 0, int alignY = 0)
    {
        int numSize = _fontTex.width / 10;
        int offsetX = 0;
        int offsetY = 0;

        switch (alignX)
        {
            case 0: offsetX = -(text.Length * numSize) / 2; break;
            case 1: offsetX = 0; break;
            case -1: offsetX = -(text.Length * numSize); break;
        }

        switch (alignY)
        {
            case 0: offsetY = -_fontTex.height / 2; break;
            case 1: offsetY = 0; break;
            case -1: offsetY = -_fontTex.height; break;
        }

        for (int i = 0; i < text.Length; ++i)
        {
            char symbol = text[i];
            int number = numSize * (symbol - '0');
            CopyPixels(_fontTex, number, 0, number + numSize, _fontTex.height, tex, offsetX + x + i * numSize, offsetY + y, color);
        }
    }

    /// <summary>
    /// Plot width between the left and right margins.
    /// </summary>
    int GetGraphWidth()
    {
        var img = GetComponent<Image>();
        return (int)img.rectTransform.rect.width - startCLX * 2;
    }

    /// <summary>
    /// Plot height from the X axis up to the top margin.
    /// </summary>
    int GetGraphHeight()
    {
        var img = GetComponent<Image>();
        return (int)img.rectTransform.rect.height - deadZone - startCLY;
    }


    /// <summary>
    /// Integer Bresenham line: it steps one pixel along the longer axis and moves along the shorter
    /// one when the error term turns positive, setting max(dx, dy) + 1 pixels, both ends included;
    /// (0,0) to (4,2) sets (0,0), (1,0), (2,1), (3,1) and (4,2).
    /// </summary>
    void DrawLine(Texture2D tex, Color col, int x1, int y1, int x2, int y2)
    {
        int dirX = x2 - x1 >= 0 ? 1 : -1;
        int dirY = y2 - y1 >= 0 ? 1 : -1;

        int pdx = Mathf.Abs(x2 - x1);
        int pdy = Mathf.Abs(y2 - y1);

        int dCount = Mathf.Max(pdx, pdy);

        if (dCount == 0)
            tex.SetPixel(x1, y1, col);

        if (pdy <= pdx)
        {
            int x = x1;
            int y = y1;

            int es = -pdx;

            ++dCount;

            while (dCount-- != 0)
            {
                tex.SetPixel(x, y, col);

                x += dirX;
                es += 2 * pdy;
                if (es > 0)
                {
                    es -= 2 * pdx;
                    y += dirY;
                }
            }
        }
        else
        {
            int x = x1;
            int y = y1;

            int es = -pdy;

            ++dCount;

            while (dCount-- != 0)
            {
                tex.SetPixel(x, y, col);

                y += dirY;
                es += 2 * pdx;
                if (es > 0)
                {
                    es -= 2 * pdy;
                    x += dirX;
                }
            }
        }
    }

    /// <summary>
    /// Half-open: fills columns x1 to x2 - 1 and rows y1 to y2 - 1.
    /// </summary>
    void FillQuad(Texture2D tex, Color col, int x1, int y1, int x2, int y2)
    {
        for (int i = x1; i < x2; ++i)
        {
            for (int j = y1; j < y2; ++j)
            {
                tex.SetPixel(i, j, col);
            }
        }
    }

    /// <summary>
    /// Tints each source pixel by col, then blends it over the destination by the tinted alpha; the
    /// destination alpha stays as it was.
    /// </summary>
    void CopyPixels(Texture2D src, int x1, int y1, int x2, int y2, Texture2D dst, int dstX, int dstY, Color col)
    {
        int width = x2 - x1;
        int height = y2 - y1;
        Color c;
        for (int i = 0; i < width; ++i)
        {
            for (int j = 0; j < height; ++j)
            {
                c = src.GetPixel(x1 + i, y1 + j) * col;
                var c1 = dst.GetPixel(dstX + i, dstY + j);
                c1.r = Mathf.Lerp(c1.r, c.r, c.a);
                c1.g = Mathf.Lerp(c1.g, c.g, c.a);
                c1.b = Mathf.Lerp(c1.b, c.b, c.a);
                dst.SetPixel(dstX + i, dstY + j, c1);
            }
        }
    }
}
