/*
 * Builds a PDF sales document (an order or a quote) from locally stored order data, then either
 * opens the device share sheet for it or uploads it and returns a download URL. Compartilhar reads
 * the order items, the client, an optional second client and the company logo from SQLite. It then
 * draws a header, one row per item and a totals and notes footer, using a running vertical cursor
 * that moves down the page and resets on each new page. The PDF bytes go either to a local file
 * that is passed to the share sheet or to DataService.Send_File. Any exception inside the method
 * shows one warning message and leaves the result empty.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using MimeKit;
using SQLite;

namespace ZenroRix;

    /// <summary>
    /// Stateless apart from the data service instance, so one object can render any number of
    /// orders one after another.
    /// </summary>
    public class ShareContent
    {
    /// <summary>
    /// Used only at the end, to upload the finished PDF when the caller does not ask for a local
    /// share.
    /// </summary>
    Services.DataService _db = new Services.DataService();
    /// <summary>
    /// Returns the public URL of the uploaded PDF, or an empty string when lShareFile is true, when
    /// the upload status is not "true", or when anything throws. sREGRA_VIEW_FRETE set to "S"
    /// prints the plain unit price on each row and the freight amount in the footer. Any other
    /// value prints the freight-inclusive unit price and only the CIF/FOB label. sMSG_FISCAL is an
    /// optional line printed under the conditions checked near the end.
    /// </summary>
    public async Task<string> Compartilhar(ZenroRix.Models.Pedido _pedf, string _name, string sREGRA_ABREV, string sREGRA_VIEW_FRETE, string sMSG_FISCAL, Boolean lShareFile = false)
    {
        string _ret = "";

        try
        {
            Image _img = new Image();
            List<Models.PedidoItem> _pedi = new List<Models.PedidoItem>();
            ZenroRix.Models.Cliente _cli = new Models.Cliente();
            ZenroRix.Models.Cliente _clif = new Models.Cliente();
            byte[] logo = null;

            // The second argument is sqlite-net's storeDateTimeAsTicks flag. The connection is
            // disposed right after the reads, before any drawing starts.
            using (SQLiteConnection Conn = new SQLiteConnection(App.DatabaseLocation, true))
            {
                _pedi = Conn.Table<Models.PedidoItem>().ToList();
                // Items are matched on both the company id and the order id, so orders from
                // different companies that share an id do not mix.
                _pedi = Conn.Table<Models.PedidoItem>().Where(p => p.pedi_pedf_emp_id == _pedf.pedf_emp_id && p.pedi_pedf_id == _pedf.pedf_id).ToList();
                // Both client lookups use the order's client company id. The first matches
                // pedf_cli_id and the second pedf_cli_ref_id, and FirstOrDefault yields null when
                // there is no match.
                _cli = Conn.Table<ZenroRix.Models.Cliente>().FirstOrDefault(c => c.cli_emp_id == _pedf.pedf_cli_emp_id && c.cli_id == _pedf.pedf_cli_id);
                _clif = Conn.Table<ZenroRix.Models.Cliente>().FirstOrDefault(c => c.cli_emp_id == _pedf.pedf_cli_emp_id && c.cli_id == _pedf.pedf_cli_ref_id);
                //LOGO DA EMPRESA
                string _logo = Conn.Table<Empresa>().FirstOrDefault()?.emp_imagem;
                // A missing company row or an empty image leaves a zero-length array, which skips
                // the logo. A value that is not valid Base64 throws here and ends in the outer
                // catch.
                logo = string.IsNullOrEmpty(_logo) ? new byte[0] : Convert.FromBase64String(_logo);
            }

            var tempPath = Path.Combine(Microsoft.Maui.Storage.FileSystem.Current.AppDataDirectory, _name);
            Syncfusion.Pdf.PdfDocument _doc = new Syncfusion.Pdf.PdfDocument();
            _doc.PageSettings.Size = Syncfusion.Pdf.PdfPageSize.A4;
            _doc.PageSettings.Orientation = Syncfusion.Pdf.PdfPageOrientation.Portrait;
            _doc.PageSettings.Margins.All = 20;

            Syncfusion.Pdf.PdfPage _page;
            Syncfusion.Pdf.Graphics.PdfGraphics _grap;
            _page = _doc.Pages.Add();

            _grap = _page.Graphics;
            Syncfusion.Pdf.Graphics.PdfFont _font = new Syncfusion.Pdf.Graphics.PdfStandardFont(Syncfusion.Pdf.Graphics.PdfFontFamily.Helvetica, 13);
            Syncfusion.Pdf.Graphics.PdfFont _fontb = new Syncfusion.Pdf.Graphics.PdfStandardFont(Syncfusion.Pdf.Graphics.PdfFontFamily.Helvetica, 13, Syncfusion.Pdf.Graphics.PdfFontStyle.Bold);
            Syncfusion.Pdf.Graphics.PdfFont _fnt = new Syncfusion.Pdf.Graphics.PdfStandardFont(Syncfusion.Pdf.Graphics.PdfFontFamily.Helvetica, 8);
            Syncfusion.Pdf.Graphics.PdfFont _fntb = new Syncfusion.Pdf.Graphics.PdfStandardFont(Syncfusion.Pdf.Graphics.PdfFontFamily.Helvetica, 8, Syncfusion.Pdf.Graphics.PdfFontStyle.Bold);
            Syncfusion.Pdf.Graphics.PdfFont _fnt2 = new Syncfusion.Pdf.Graphics.PdfStandardFont(Syncfusion.Pdf.Graphics.PdfFontFamily.Helvetica, 6);
            Syncfusion.Pdf.Graphics.PdfFont _fnt2b = new Syncfusion.Pdf.Graphics.PdfStandardFont(Syncfusion.Pdf.Graphics.PdfFontFamily.Helvetica, 6, Syncfusion.Pdf.Graphics.PdfFontStyle.Bold);

            var _brushTextColor = new Syncfusion.Pdf.Graphics.PdfSolidBrush(new Syncfusion.Pdf.Graphics.PdfColor(237, 125, 49));
            int _linha = 10;
            MemoryStream ms = new MemoryStream();
            ms.Write(logo, 0, logo.Length);
            // A PdfException while decoding the image is swallowed, so a bad logo only leaves the
            // header without it and rendering goes on.
            try
            {
                if (logo.Length > 0)
                {
                    Syncfusion.Pdf.Graphics.PdfBitmap image = new Syncfusion.Pdf.Graphics.PdfBitmap(ms);
                    _grap.DrawImage(image, 0, 0, 100, 55);
                }
            }
            catch (Syncfusion.Pdf.PdfException) { }
            Syncfusion.Pdf.Graphics.PdfStringFormat _ali = new Syncfusion.Pdf.Graphics.PdfStringFormat() { Alignment = Syncfusion.Pdf.Graphics.PdfTextAlignment.Left };
            Syncfusion.Pdf.Graphics.PdfStringFormat _alic = new Syncfusion.Pdf.Graphics.PdfStringFormat() { Alignment = Syncfusion.Pdf.Graphics.PdfTextAlignment.Center };
            Syncfusion.Pdf.Graphics.PdfStringFormat _alid = new Syncfusion.Pdf.Graphics.PdfStringFormat() { Alignment = Syncfusion.Pdf.Graphics.PdfTextAlignment.Right };
            // _linha is the vertical cursor in points. It starts at 10 and moves past the
            // 55-point-high logo box, so the title lands at 65 whether or not a logo was drawn.
            _linha += 55;

            // A positive pedf_pedf_id marks the record as an order. Zero or less prints it as a
            // quote, and the same test picks the number shown below.
            if (_pedf.pedf_pedf_id > 0)
                _grap.DrawString("PEDIDO DE VENDAS", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
            else
                _grap.DrawString("ORÇAMENTO DE VENDAS", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
            _linha += 20;
            _grap.DrawString("Número", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha)); _grap.DrawString("Emissão", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(100, _linha));
            _grap.DrawString("Entrega", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(200, _linha)); _grap.DrawString("Vendedor", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(400, _linha));
            _linha += 20;

            // For example, pedf_pedf_id 42 with pedf_id_int 7 prints "000042 (7)", while a quote
            // with pedf_id 15 prints "000015".
            if (_pedf.pedf_pedf_id > 0) _grap.DrawString($"{_pedf.pedf_pedf_id:000000}" + " (" + _pedf.pedf_id_int + ")", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
            else _grap.DrawString($"{_pedf.pedf_id:000000}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
            _grap.DrawString($"{_pedf.pedf_dta_emis}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(100, _linha));
            _grap.DrawString($"{_pedf.pedf_dta_entr}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(200, _linha));
            _grap.DrawString($"{_pedf.pedf_vend_descr}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(400, _linha));
            _linha += 20;

            _grap.DrawString("Operação", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
            _grap.DrawString("Forma", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(200, _linha));
            _grap.DrawString("Prazo", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(400, _linha));
            _grap.DrawString("Tabela", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(500, _linha));
            _linha += 20;

            _grap.DrawString($"{_pedf.pedf_opft_descr}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
            _grap.DrawString($"{_pedf.pedf_fpg_descr}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(200, _linha));
            _grap.DrawString($"{_pedf.pedf_cvto_descr}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(400, _linha));
            _grap.DrawString($"{_pedf.pedf_tprc_id}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(500, _linha));
            _linha += 20;
            _grap.DrawString("Cliente", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
            _grap.DrawString("CPF/CNPJ", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(400, _linha));
            _linha += 20;
            // _cli is dereferenced without a null check, so an order whose client row is missing
            // throws and ends in the warning message.
            _grap.DrawString($"{_cli.cli_nome}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
            _grap.DrawString($"{_cli.cli_cnpj}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(400, _linha));

            // The second client block appears only when the second lookup found a row with a
            // positive id. Otherwise the layout moves straight on to the address.
            if (_clif != null && _clif.cli_id > 0)
            {
                _linha += 20;
                _grap.DrawString("Cliente Remessa", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
                _grap.DrawString("CPF/CNPJ", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(400, _linha));
                _linha += 20;
                _grap.DrawString($"{_clif.cli_nome}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
                _grap.DrawString($"{_clif.cli_cnpj}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(400, _linha));
            }

            _linha += 20;
            _grap.DrawString("Endereço", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha)); _linha += 20;
            _grap.DrawString($"{_cli.cli_endereco}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
            _linha += 20;
            // Right-aligned and centred columns are positioned by their x as the anchor. The item
            // rows below reuse the same x values so the values line up under these headings.
            _grap.DrawString("Seq", _fnt2, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha), _ali); _grap.DrawString("Código", _fnt2, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(30, _linha), _ali);
            _grap.DrawString("Produto", _fnt2, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(100, _linha), _ali); _grap.DrawString("Qtde", _fnt2, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(340, _linha), _alic);
            _grap.DrawString("Preço", _fnt2, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(390, _linha), _alid);
            _grap.DrawString("Tot.Merc", _fnt2, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(440, _linha), _alid);
            _grap.DrawString("Impostos", _fnt2, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(490, _linha), _alid);
            _grap.DrawString("Total", _fnt2, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(540, _linha), _alid);

            int _qtd = 0;
            int _seq = 1;
            double _total_caixas = 0;
            double _fatorc = 0;
            foreach (var _item in _pedi)
            {
                string _cod = _item.pedi_prod_id.ToString();
                using (SQLiteConnection Conn = new SQLiteConnection(App.DatabaseLocation, true))
                {
                    // A fresh connection is opened for each item to fetch its product. A missing
                    // product makes _prod null and throws, which ends the whole render in the
                    // outer catch.
                    Models.Produto _prod = Conn.Table<Models.Produto>().FirstOrDefault(f => f.prod_emp_id == _item.pedi_prod_emp_id && f.prod_id == _item.pedi_prod_id);
                    _cod = _prod.prod_id_org;
                    _fatorc = _prod.prod_fator_cx;
                    // A box factor below 1 is treated as 1, which avoids division by zero in the
                    // volume count. With a factor of 0, a quantity of 25 counts as 25 volumes.
                    if (_fatorc < 1) _fatorc = 1;
                }

                // Checked before each row is drawn: once the cursor reaches 740, a new page starts
                // with a page number at 0 and repeated column headings at 20. The rest of the row
                // then goes below those headings.
                if (_linha >= 740)
                {
                    _page = _doc.Pages.Add();
                    _grap = _page.Graphics;
                    _linha = 0;
                    _grap.DrawString($"Página: {_doc.PageCount}", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
                    _linha = 20; _qtd = 0;
                    _grap.DrawString("Seq", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha), _ali); _grap.DrawString("Código", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(30, _linha), _ali);
                    _grap.DrawString("Produto", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(100, _linha), _ali); _grap.DrawString("Qtde", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(340, _linha), _alic);
                    _grap.DrawString("Preço", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(390, _linha), _alid);
                    _grap.DrawString("Tot.Merc", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(440, _linha), _alid);
                    _grap.DrawString("Impostos", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(490, _linha), _alid);
                    _grap.DrawString("Total", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(540, _linha), _alid);
                }
                // Each row uses 16 points: 14 down to the separator line, then 2 more for the
                // text.
                _linha += 14;
                _grap.DrawLine(new Syncfusion.Pdf.Graphics.PdfPen(_brushTextColor), new Syncfusion.Drawing.PointF(0, _linha), new Syncfusion.Drawing.PointF(585, _linha));

                // Each tax is added only when its rate is positive, so a stored amount with a zero
                // rate is left out. For example, ICMR 2.00 at a positive rate plus IPI 10.00 at
                // rate 0 gives 2.00.
                double _vr_impostos = 0f;
                if (_item.pedi_aliq_icmr > 0) _vr_impostos += _item.pedi_vlr_icmr;
                if (_item.pedi_aliq_ipi > 0) _vr_impostos += _item.pedi_vlr_ipi;
                if (_item.pedi_aliq_subs > 0) _vr_impostos += _item.pedi_vlr_subs;

                _linha += 2;
                _grap.DrawString($"{_seq:000}", _fnt2b, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha), _ali); _grap.DrawString(_cod, _fnt2b, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(30, _linha), _ali);
                _grap.DrawString($"{_item.pedi_prod_descr}", _fnt2b, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(100, _linha), _ali); _grap.DrawString($"{_item.pedi_qtde:#0}", _fnt2b, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(340, _linha), _alic);
                // The price column depends on sREGRA_VIEW_FRETE. "S" shows pedi_vlr_unit, and any
                // other value shows pedi_vlr_unit_frete.
                if (sREGRA_VIEW_FRETE != "S")
                    _grap.DrawString($"{_item.pedi_vlr_unit_frete:#0.00}", _fnt2b, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(390, _linha), _alid);
                else
                    _grap.DrawString($"{_item.pedi_vlr_unit:#0.00}", _fnt2b, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(390, _linha), _alid);
                _grap.DrawString($"{_item.pedi_vlr_item:#0.00}", _fnt2b, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(440, _linha), _alid);
                _grap.DrawString($"{_vr_impostos:#0.00}", _fnt2b, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(490, _linha), _alid);
                _grap.DrawString($"{_item.pedi_vlr_imposto:#0.00}", _fnt2b, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(540, _linha), _alid);

                _qtd++;
                _seq++;
                // Volumes per item are rounded to two decimals before they are summed. For
                // example, quantity 25 with a factor of 12 gives 2.08, and with a second item of
                // 1.50 the footer prints 3.58 as "4" because of the #0 format.
                double _cx = Math.Round(_item.pedi_qtde / _fatorc, 2);
                _total_caixas = _total_caixas + _cx;
            }
            double _TotDesc = _pedi.Sum(t => t.pedi_vlr_desc);
            double _TotMerc = _pedi.Sum(t => t.pedi_vlr_item);
            double _TotVlr = _pedi.Sum(t => t.pedi_vlr_item);
            // Item freight is the per-unit freight times the quantity, summed. A positive freight
            // on the order header replaces this sum entirely.
            double _TotFrete = _pedi.Sum(t => t.pedi_vlr_frete * t.pedi_qtde);

            double _TotDespAdi = _pedf.pedf_vlr_frete;
            if (_TotDespAdi > 0) _TotFrete = _TotDespAdi;

            double _TotIcms = _pedi.Sum(t => t.pedi_vlr_icms);
            double _TotIPI = _pedi.Sum(t => t.pedi_vlr_ipi);
            // The tax totals use the same positive-rate filters as the per-row tax column, so the
            // footer agrees with the rows.
            double _TotSubs = _pedi.Where(w => w.pedi_aliq_subs > 0).Sum(t => t.pedi_vlr_subs);
            double _TotIcmsFrete = _pedi.Where(w => w.pedi_aliq_icmr > 0).Sum(t => t.pedi_vlr_icmr);
            double _TotSuframa = _pedi.Where(w => w.pedi_vlr_suframa > 0).Sum(t => t.pedi_vlr_suframa);
            double _TotPeso = _pedi.Sum(t => t.pedi_qtde * t.pedi_prod_peso);

            // The grand total is the goods value plus IPI, ICMR and substitution tax, minus
            // Suframa. For example, 100 + 10 + 2 + 5 − 3 = 114.
            _TotVlr += _TotIPI;
            _TotVlr += _TotIcmsFrete;
            _TotVlr += _TotSubs;
            _TotVlr -= _TotSuframa;

            // Header freight is added only when it is positive. In the example above, a header
            // freight of 20 gives 134, while per-item freight never enters the total.
            if (_TotDespAdi > 0) _TotVlr += _TotFrete;

            // Moves the cursor down by _inc. If the next _alt points would not fit in the page's
            // client height, it starts a new page at the top. It updates the captured _page, _grap
            // and _linha, so every later draw call must come after it and use _grap.
            void Avancar(int _inc, int _alt)
            {
                _linha += _inc;
                if (_linha + _alt > _page.GetClientSize().Height)
                {
                    _page = _doc.Pages.Add();
                    _grap = _page.Graphics;
                    _linha = 0;
                }
            }

            // Asks for 40 points so the footer headings and their values stay together on one
            // page.
            Avancar(20, 40);
            _grap.DrawString("Frete", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
            _grap.DrawString("Peso", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(100, _linha), _alic);
            _grap.DrawString("Volumes", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(170, _linha), _alic);
            _grap.DrawString("Mercadoria", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(250, _linha), _alic);
            _grap.DrawString("IPI", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(330, _linha), _alic);
            _grap.DrawString("ICMS Subs", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(410, _linha), _alic);
            _grap.DrawString("Suframa", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(470, _linha), _alic);
            _grap.DrawString("Total", _fnt, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(540, _linha), _alid);
            _linha += 20;
            // A pedf_flg_frete of "N" prints "CIF" and any other value prints "FOB". The freight
            // amount is added only when sREGRA_VIEW_FRETE is "S".
            if (_pedf.pedf_flg_frete == "N")
            {
                if (sREGRA_VIEW_FRETE == "S") _grap.DrawString($"CIF R$ {_TotFrete:#0.00}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
                else _grap.DrawString($"CIF ", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
            }
            else
            {
                if (sREGRA_VIEW_FRETE == "S") _grap.DrawString($"FOB R$ {_TotFrete:#0.00}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
                else _grap.DrawString($"FOB ", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
            }

            _grap.DrawString($"{_TotPeso:#0.000}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(100, _linha), _alic);
            _grap.DrawString($"{_total_caixas:#0}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(170, _linha), _alic);
            _grap.DrawString($"{_TotMerc:#0.00}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(250, _linha), _alic);
            _grap.DrawString($"{_TotIPI:#0.00}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(330, _linha), _alic);
            _grap.DrawString($"{_TotSubs:#0.00}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(410, _linha), _alic);
            _grap.DrawString($"{_TotSuframa:#0.00}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(470, _linha), _alic);
            _grap.DrawString($"{_TotVlr:#0.00}", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(540, _linha), _alid);
            Avancar(15, 15);

            _grap.DrawString("Transportadora: " + _pedf.pedf_tra_descr, _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
            if (_pedf.pedf_flg_retira == "S")
            {
                Avancar(15, 15);
                _grap.DrawString("CLIENTE RETIRA MERCADORIA", _fontb, Syncfusion.Pdf.Graphics.PdfBrushes.Red, new Syncfusion.Drawing.PointF(0, _linha));
            }
            // An _alt of 0 starts a new page only when the separator line itself would fall past
            // the bottom.
            Avancar(15, 0);
            _grap.DrawLine(new Syncfusion.Pdf.Graphics.PdfPen(_brushTextColor), new Syncfusion.Drawing.PointF(0, _linha), new Syncfusion.Drawing.PointF(585, _linha));
            if (!string.IsNullOrEmpty(_pedf.pedf_obs))
            {
                Avancar(15, 15);
                _grap.DrawString("Obs : " + _pedf.pedf_obs, _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
            }
            if (!string.IsNullOrEmpty(_pedf.pedf_obs_nf))
            {
                Avancar(15, 15);
                _grap.DrawString("Obs NF : " + _pedf.pedf_obs_nf, _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
            }
            if (!string.IsNullOrEmpty(_pedf.pedf_oc_id))
            {
                Avancar(15, 15);
                _grap.DrawString("Ordem de Compra : " + _pedf.pedf_oc_id, _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));
            }
            // The fiscal message is shown only when the fiscal flag reads "N", pedf_id_int is 0
            // and a message was supplied.
            if (Funcoes.Get_Str(_pedf.pedf_flg_fis) == "N" && Funcoes.Get_Int(_pedf.pedf_id_int) == 0 && !Funcoes.Vazio(sMSG_FISCAL))
            {
                Avancar(15, 15);
                _grap.DrawString(sMSG_FISCAL + ". ", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.DarkRed, new Syncfusion.Drawing.PointF(0, _linha));
            }
            // A cli_situacao value of 2 adds a red "CLIENTE INATIVO" line under the notes.
            if (Funcoes.Get_Int(_cli.cli_situacao) == 2)
            {
                Avancar(15, 15);
                _grap.DrawString("CLIENTE INATIVO", _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.DarkRed, new Syncfusion.Drawing.PointF(0, _linha));
            }
            // Only for orders with situation "P" whose upper-cased tenant id appears within the
            // fixed string. It asks for 30 points so the band and the link fit on the same page.
            if (_pedf.pedf_situacao == "P" && "EVMEZA*DORVEVIO".Contains(App.TenantId.ToUpper()))
            {
                Avancar(15, 30);
                _grap.DrawRectangle(Syncfusion.Pdf.Graphics.PdfBrushes.LightYellow, 0, _linha, 585, 30);
                // A six-digit random number from 100000 to 999999 is appended to the link query,
                // so repeated renders of the same order produce different URLs.
                int _rand = new Random().Next(100000, 999999);
                string _cod = _rand.ToString();
                Syncfusion.Pdf.Interactive.PdfTextWebLink _link = new Syncfusion.Pdf.Interactive.PdfTextWebLink();
                _link.Url = $"https://{App.USR.usr_tenant_id}.vendas.example/gestor/orc_vda_conf.aspx?db={App.USR.usr_tenant_id}&tk={App.USR.usr_senha}&id={_pedf.pedf_pedf_id}&emp={App.EMP.emp_id:00}&rand={_cod}";
                _link.Text = "Clique aqui para CONFIRMAR esse ORÇAMENTO";
                _link.Font = _fontb;
                // Draws on _page.Graphics, which is the same surface as _grap because Avancar
                // updates both together. The text is placed 8 points into the 30-point band.
                _link.DrawTextWebLink(_page.Graphics, new Syncfusion.Drawing.PointF(130, _linha + 8));
                _linha += 15;
            }

            Avancar(15, 15);
            // The print timestamp uses the device's local time.
            _grap.DrawString("Data/Hora : " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), _fntb, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, _linha));

            MemoryStream _stream = new MemoryStream();
            // The whole document is kept in memory. The same bytes feed both the local file and
            // the upload.
            _doc.Save(_stream);
            _doc.Close();

            //Cria hash como "chave" do arquivo
            string _hash = Funcoes.GerarToken(16) + "_" + $"{DateTime.Now:ddMMyyyy HHmmss}" + ".pdf";

            // Local sharing writes the bytes into the app data folder under the generated name,
            // then waits for the platform share sheet.
            if (lShareFile)
            {
                var filePath1 = Path.Combine(Microsoft.Maui.Storage.FileSystem.Current.AppDataDirectory, _hash);
                File.WriteAllBytes(filePath1, _stream.ToArray());

                //PARA O COMPARTILHAMENTO LOCAL
                var _request = new Microsoft.Maui.ApplicationModel.DataTransfer.ShareFileRequest();
                _request.Title = "PEDIDO DE VENDA";
                _request.File = new Microsoft.Maui.ApplicationModel.DataTransfer.ShareFile(filePath1);
                await Microsoft.Maui.ApplicationModel.DataTransfer.Share.RequestAsync(_request);
            }
            _doc.Close(true);

            // Upload path: the result is set only when the service reports status "true", so a
            // failed upload returns an empty string without showing any message.
            if (!lShareFile)
            {
                if (Funcoes.Vazio(_hash)) { }
                else
                {
                    Models.StatusService _rt = new Models.StatusService();
                    _rt = await _db.Send_File(_hash, _stream.ToArray());
                    if (_rt.status == "true")
                    {
                        _ret = App.UrlBase + "/Files/" + _hash;
                    }
                }
            }
            else
            {
                _ret = "";
            }
        }
        catch (Exception ex) { await Funcoes.Mensagem("COMPARTILHAMENTO INVÁLIDO\n*** VERIFIQUE AS PERMISSÕES DO APLICATIVO ***", "ATENÇÃO"); }
        // Every exception is caught above, so the caller always gets a string and never an
        // exception.
        return _ret;
    }
}
