/*
 * Renders strings into a texture from a bitmap font whose glyphs are separate textures under
 * Fonts/ plus the font name. On construction each glyph is cropped to its opaque columns and
 * cached as a colour grid, and a table maps punctuation and accented characters to glyph names.
 * Write makes two passes over the text: the first sums glyph widths, with spaces at a fixed width,
 * to size the output. The second copies each glyph at a running x offset, tinting dark pixels
 * toward the colour set by ChangeColor. The last result stays available through WrittenTexture.
 */
using UnityEngine;

using System.Collections.Generic;
public class GUIWritter {
    /// <summary>
    /// A glyph held as a colour grid of W columns by H rows, so drawing reads no texture.
    /// </summary>
    public class MemTexture {
        public Color[,] map;
        public int W;
        public int H;
    }

    protected Texture2D texTotal;
    /// <summary>
    /// Glyph grids keyed by their texture asset name.
    /// </summary>
    protected Dictionary<string, MemTexture> texChar;
    /// <summary>
    /// Maps non-alphanumeric characters to glyph names; GetKey uppercases the name before lookup.
    /// </summary>
    protected Dictionary<char, string> charFileName;

    protected string alphaNum;
    protected char[] arrayAlphaNum;
    protected List<char> listAlphaNum;

    protected Color actualColor;
    protected int whiteSpaceSize = 20;

    public GUIWritter(string fontName) {
        LoadFont(fontName);
        GetCharFileName();

        this.alphaNum = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(this.alphaNum.ToCharArray());
        this.alphaNum = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);

        arrayAlphaNum = this.alphaNum.ToCharArray();
        this.listAlphaNum = new List<char>();

        // listAlphaNum is the uppercase set GetKey checks to decide whether a character names its
        // own glyph.
        foreach (char ch in arrayAlphaNum) {
            char cc = ch.ToString().ToUpper().ToCharArray()[0];
            this.listAlphaNum.Add(cc);
        }
        // Mid grey is the tint until ChangeColor is called.
        actualColor = new Color(0.5f, 0.5f, 0.5f);
    }
    public Texture2D WrittenTexture { get { return texTotal; } }
    private MemTexture Dimensionate(Texture2D objTex) {
        MemTexture mt = new MemTexture();
        int Xmin = 0, Xmax = 0;
        bool fim = false; 
        // The leftmost column with any pixel of alpha above 0.06 gives Xmin.
        for (int i = 0; i < objTex.width; i++)
        {
            for (int j = 0; j < objTex.height; j++)
            {
                if (objTex.GetPixel(i, j).a > 0.06) {
                    Xmin = i;
                    fim = true;
                    break;
                }
            }
            if (fim) break;
        }
        fim = false;
        // Scanning from the right, Xmax counts from the rightmost opaque column to the right edge,
        // that column included.
        for (int i = objTex.width-1; i >= 0; i--)
        {
            for (int j = objTex.height-1; j >= 0; j--)
            {
                if (objTex.GetPixel(i, j).a > 0.06)
                {
                    Xmax = objTex.width - i;
                    fim = true;
                    break;
                }
            }
            if (fim) break;
        }
        // Example: a 32-wide glyph opaque in columns 4 to 27 gives Xmin 4 and Xmax 5, so W = 32 -
        // (9 - 1) = 24, exactly columns 4 through 27.
        int W = objTex.width - ((Xmin + Xmax) - 1);
        // Rows are not trimmed; the grid keeps the full texture height.
        mt.map = new Color[W, objTex.height];
        mt.W = W; mt.H = objTex.height;
        for (int i = 0; i < W; i++)
        {
            for (int j = 0; j < objTex.height; j++)
            {
                Color clr = objTex.GetPixel(Xmin + i, j);
                mt.map[i, j] = clr;
            }
        }
        return mt;
    }
    private void LoadFont(string fontName) {
        Texture2D[] textures = Resources.LoadAll<Texture2D>("Fonts/" + fontName);
        texChar = new Dictionary<string, MemTexture>();
        for (int i = 0; i < textures.Length; i++)
        {
            // Dictionary.Add throws if two glyph textures share a name.
            texChar.Add(textures[i].name, Dimensionate(textures[i]));
        }
    }
    private string GetKey(char c) {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(new[] { c });
        string s = System.Text.Encoding.UTF8.GetString(bytes);
        c = s[0];

        string key = string.Empty;
        // Digits and letters use their uppercase as the key. Every other character must be in
        // charFileName, or the indexer throws.
        if (listAlphaNum.Contains(char.ToUpper(c)))
        {
            key = c.ToString().ToUpper();
        }
        else {
            key = charFileName[c].ToUpper();
        }
        return key;
    }
    public void ChangeColor(short r, short g, short b) {
        // Channels given from 0 to 255 are scaled to the 0 to 1 range Color uses; 255, 128, 0
        // becomes 1, about 0.502, 0.
        float _r = r / 255f;
        float _g = g / 255f;
        float _b = b / 255f;
        this.actualColor = new Color(_r, _g, _b);
    }
    private Color BalanceColor(Color clr) {
        Color finalClr = new Color();
        // Only pixels with every channel below 0.9 are tinted; near-white pixels keep their
        // colour.
        if (clr.r < 0.9f && clr.g < 0.9f && clr.b < 0.9f)
        {
            // The tint adds the current colour, scales by 0.59 and clamps to 0..1; a black pixel
            // under the default grey becomes 0.5 * 0.59 = 0.295 per channel, alpha unchanged.
            float r = (clr.r + this.actualColor.r) * 0.59f, g = (clr.g + this.actualColor.g) * 0.59f, b = (clr.b + this.actualColor.b) * 0.59f, a = clr.a;
            r = r > 1.0f ? 1 : r; g = g > 1.0f ? 1 : g; b = b > 1.0f ? 1 : b;
            r = r < 0.0f ? 0 : r; g = g < 0.0f ? 0 : g; b = b < 0.0f ? 0 : b;
            finalClr = new Color(r, g, b, a);
        }
        else { finalClr = clr; }

        return finalClr;
    }
    private void Transfer(string key, int startX) {
        // The key must exist in texChar or the indexer throws; Write only calls this after
        // checking.
        MemTexture mtex = texChar[key];

        if (texTotal != null)
        {
            Color clr = new Color();
            // Glyph column i - startX lands in output column i, rows from the bottom up.
            for (int i = startX; i < startX + mtex.map.GetLength(0); i++)
            {
                for (int j = 0; j < mtex.map.GetLength(1); j++)
                {
                    clr = BalanceColor(mtex.map[i - startX, j]);
                    this.texTotal.SetPixel(i, j, clr);
                }
            }
        }
    }
    private void WhiteSpace(int startX) {
        if (texTotal != null)
        {
            // Writes whiteSpaceSize columns of transparent pixels across the full height, so gaps
            // between words are see-through.
            for (int i = startX; i < startX + whiteSpaceSize; i++)
            {
                for (int j = 0; j < this.texTotal.height; j++)
                {
                    this.texTotal.SetPixel(i, j, new Color(0f, 0f, 0f, 0f));
                }
            }
        }
    }
    public Texture2D Write(string content) {
        //Preparing new texture
        int accLargue = 0,
            accX = 0;

        //Getting the largue of texture
        for (int i = 0; i < content.Length; i++)
        {

            char c = content[i];
            if (c != ' ')
            {
                // The sizing pass tries the uppercase key, then lowercase, and skips characters
                // with no glyph, the same way the drawing pass resolves keys, so the drawn width
                // equals the sized width.
                string key = GetKey(c).ToUpper();

                MemTexture mtex;
                this.texChar.TryGetValue(key, out mtex);
                if (mtex == null)
                {
                    string newName = key.ToLower();
                    this.texChar.TryGetValue(newName, out mtex);
                }

                if (mtex != null)
                {
                    accLargue += mtex.W;
                }
            }
            else
            {
                // For the text A B with glyphs 24 and 20 wide, accLargue becomes 24 + 20 + 20 =
                // 64.
                accLargue += whiteSpaceSize;
            }
        }

        //Create the texture with correct largue
        // The height is taken from glyph "0", so the font must contain it, and all glyphs are
        // assumed no taller than it.
        this.texTotal = new Texture2D(accLargue, this.texChar["0"].H);

        //Transfer the characteres to the new texture
        for (int i = 0; i < content.Length; i++)
        {
            char c = content[i];
            if (c != ' ')
            {
                string key = GetKey(c);
                if (!this.texChar.ContainsKey(key)) key = key.ToLower();
                if (this.texChar.ContainsKey(key))
                {
                    this.Transfer(key, accX);
                    // accX advances by the same widths summed above, so each glyph starts where
                    // the previous one ended.
                    accX += this.texChar[key].W;
                }
            }
            else
            {
                this.WhiteSpace(accX);
                accX += whiteSpaceSize;
            }

        }

        //Apply and return the written texture
        this.texTotal.Apply();
        return this.texTotal;
    }
    /// <summary>
    /// Several characters can share one glyph name, as both cases of the AE ligature do.
    /// </summary>
    public void GetCharFileName() {
        this.charFileName = new Dictionary<char, string>();

        this.charFileName.Add('&', "_AMPERSAND");

        this.charFileName.Add('´', "_APOS");
        this.charFileName.Add('*', "_ASTERISK");
        this.charFileName.Add('@', "_AT");
        this.charFileName.Add('\\', "_BACKSLASH");
        this.charFileName.Add('}', "_BRACECLOSE");
        this.charFileName.Add('{', "_BRACEOPEN");
        this.charFileName.Add(']', "_BRACKETCLOSE");
        this.charFileName.Add('[', "_BRACKETOPEN");
        this.charFileName.Add('¢', "_CENT");
        this.charFileName.Add('^', "_CIRCUNFLEX");
        this.charFileName.Add(':', "_COLON");
        this.charFileName.Add(',', "_COMMA");
        this.charFileName.Add('©', "_COPYRIGHT");
        this.charFileName.Add('$', "_DOLLAR");

        this.charFileName.Add('\"', "_DOUBLEQUOTES");

        this.charFileName.Add('=', "_EQUALS");
        this.charFileName.Add('€', "_EURO");
        this.charFileName.Add('!', "_EXCLAMATION");
        this.charFileName.Add('`', "_GRAVEACCENT");
        this.charFileName.Add('>', "_GREATERTHAN");
        this.charFileName.Add('½', "_HALF");
        this.charFileName.Add('Æ', "_LATINAE");
        this.charFileName.Add('æ', "_LATINAE");
        this.charFileName.Add('œ', "_LATINOE");
        this.charFileName.Add('<', "_LESSTHAN");
        this.charFileName.Add('µ', "_");
        this.charFileName.Add('-', "_MINUS");
        this.charFileName.Add('#', "_NUMBER");
        this.charFileName.Add(')', "_PARENTHESISCLOSE");
        this.charFileName.Add('(', "_PARENTHESISOPEN");
        this.charFileName.Add('%', "_PERCENT");
        this.charFileName.Add('.', "_PERIOD");
        this.charFileName.Add('+', "_PLUS");
        this.charFileName.Add('£', "_POUND");
        this.charFileName.Add('¼', "_QUARTER");
        this.charFileName.Add('?', "_QUESTION");
        this.charFileName.Add('§', "_SECTION");
        this.charFileName.Add(';', "_SEMICOLON");
        this.charFileName.Add('\'', "_SINGLEQUOTE");
        this.charFileName.Add('/', "_SLASH");
        this.charFileName.Add('²', "_SQUARED");
        this.charFileName.Add('~', "_TILDE");
        this.charFileName.Add('_', "_UNDERSCORE");
        this.charFileName.Add('|', "_VERTICALBAR");
        this.charFileName.Add('¥', "_YEN");
        this.charFileName.Add('Á', "_A_ACUTE");
        this.charFileName.Add('Ê', "_E_CIRCUNFLEX");
        this.charFileName.Add('Ñ', "_N_TILDE");
        this.charFileName.Add('Ã', "_A_TILDE");
    }
}
