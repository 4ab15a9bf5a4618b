/*
 * Calculates and applies freight for the order being edited on this page: per-unit freight by
 * product packaging, a proportional split of a freight total across items, and the freight-type
 * and carrier choices shown in pickers. Get_FreteEmbalagem drives the per-item calculation. It
 * calls ObterFreteEmbalagem for every order item, saves each result and shows the total in
 * slFRETE_SIMULADO. ObterTipoFrete fills the freight-type picker from the destination's location
 * rule, and PosicionarTransp reads that picker's selection to fill the carrier picker. The methods
 * share App state (company, client, current order), the database ones open their own SQLite
 * connections, and every method logs and swallows its exceptions.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using Microsoft.Maui.Graphics;
using SQLite;

namespace ZenroRix;

public partial class EditarPedido : TabbedPage
{
    /// <summary>
    /// Obtem o Valor do Frete por Embalagem
    /// </summary>
    double ObterFreteEmbalagem( int _prod, int _tfre_id )
    { 
        // Returns a per-unit freight value for one product, or 0 when no rule applies or any step
        // throws; Get_FreteEmbalagem calls it once per order item and multiplies the result by the
        // item quantity.
        double nVLR_FRETE_EMB = 0;
        try
        {
            // A freight value is looked up only when the pedf_flg_frete switch is off, the pickup
            // switch is off, and sREGRA_FRETE_UF contains the client's UF; in every other case the
            // result stays 0.
            bool bFRETE = !pedf_flg_frete.IsToggled;
            bool bTIPO_FRETE = pedf_tipo_frete.IsToggled;
            bool bFLG_RETIRA = pedf_flg_retira.IsToggled;

            if ( bFRETE && !bFLG_RETIRA && sREGRA_FRETE_UF.Contains( App.CLI.cli_uf ) )
            {
                using ( SQLiteConnection conn = new SQLiteConnection( App.DatabaseLocation, true ) )
                {
                    List<PedidoItem> db = conn.Table<PedidoItem>().Where( i =>
                            i.pedi_pedf_emp_id == App.EMP.emp_id
                        && i.pedi_pedf_id == App.PEDF.pedf_id ).ToList();

                    // The product is matched under the client's company id, while the freight rows
                    // below are matched under the logged company id; with no product found the
                    // result is 0.
                    Produto produto = conn.Table<Produto>().Where( t => t.prod_emp_id == App.CLI.cli_emp_id && t.prod_id == _prod ).FirstOrDefault();
                    if ( produto != null )
                    {
                        string _prod_sgrp = Funcoes.Get_Str( produto.prod_sgrp );
                        string _prod_emb = Funcoes.Get_Str( produto.prod_und_vda );

                        // The first lookup needs a row matching both the product's subgroup and
                        // its sales unit within the given freight table.
                        TabFreteEmb frete_emb = conn.Table<TabFreteEmb>().Where( i =>
                                i.tfem_tfre_emp_id == App.EMP.emp_id
                            && i.tfem_tfre_id == _tfre_id
                            && i.tfem_lnk_id == _prod_sgrp
                            && i.tfem_emb == _prod_emb ).FirstOrDefault();

                        // A subgroup-specific row takes priority over the packaging-only row
                        // searched next, whose link id is the empty string; when neither exists
                        // the value stays 0.
                        if ( frete_emb != null )
                        {
                            nVLR_FRETE_EMB = frete_emb.tfem_vlr_frete;
                        }
                        else
                        {
                            // Pesquisando por Embalagem 
                            frete_emb = conn.Table<TabFreteEmb>().Where( i =>
                                   i.tfem_tfre_emp_id == App.EMP.emp_id
                               && i.tfem_tfre_id == _tfre_id
                               && i.tfem_lnk_id == ""
                               && i.tfem_emb == _prod_emb ).FirstOrDefault();
                            if ( frete_emb != null )
                            {
                                nVLR_FRETE_EMB = frete_emb.tfem_vlr_frete;
                            };

                        };
                    };
                };
            };
        }
        catch ( Exception ex )
        {
            // A failure here is only logged, so the caller receives 0 and cannot tell it apart
            // from a product with no freight rule.
            Console.WriteLine( ex );
        };
        return nVLR_FRETE_EMB;
    }

    /// <summary>
    /// Recomputes the simulated freight of the current order from price table _tprc_id: writes each
    /// item's per-unit freight back to the database, stores the order total in nVLR_TOT_FRETE_SIM
    /// and rebuilds the slFRETE_SIMULADO panel.
    /// </summary>
    void Get_FreteEmbalagem( int _tprc_id )
    {
        try
        {
            // Limpar os Itens do Frete por Embalagem na Tela
            slFRETE_SIMULADO.Children.Clear();

            // Reset before the client check, so a client whose cli_flg_frete is not "S" leaves a
            // zero total and an empty panel.
            nVLR_TOT_FRETE_SIM = 0;
            if ( App.CLI.cli_flg_frete == "S" )
            {
                using ( SQLiteConnection conn = new SQLiteConnection( App.DatabaseLocation, true ) )
                {
                    TabPreco tabPreco = conn.Table<TabPreco>().Where( i => i.tprc_emp_id == App.EMP.emp_id && i.tprc_id == _tprc_id ).FirstOrDefault();
                    // The freight table id comes from the price table; if no price table row
                    // matches, the dereference throws and the catch leaves the total at 0 and the
                    // panel empty.
                    int _tfre_id = Funcoes.Get_Int( tabPreco.tprc_tfre_id );

                    TabFrete frete = conn.Table<TabFrete>().Where( i =>
                           i.tfre_emp_id == App.EMP.emp_id
                       && i.tfre_id == _tfre_id ).FirstOrDefault();

                    TabFreteEmb frete_emb = conn.Table<TabFreteEmb>().Where( i =>
                           i.tfem_tfre_emp_id == App.EMP.emp_id
                       && i.tfem_tfre_id == _tfre_id ).FirstOrDefault();

                    List<PedidoItem> db = conn.Table<PedidoItem>().Where( i =>
                            i.pedi_pedf_emp_id == App.EMP.emp_id
                        && i.pedi_pedf_id == App.PEDF.pedf_id ).ToList();
                    double nVLR_TOT = db.Sum( i => i.pedi_vlr_merc );
                    double nQTD_PESO = db.Sum( i => ( i.pedi_prod_peso * i.pedi_qtde ) );

                    double nVLR_FRETE_TOT = 0;
                    // Each item's per-unit freight is stored in pedi_vlr_frete_kg and persisted
                    // one row at a time; the total adds value times quantity, e.g. 2.5 per unit on
                    // 10 units adds 25.
                    foreach ( PedidoItem pedi in db )
                    {
                        int _prod = pedi.pedi_prod_id;
                        double nVLR_FRETE = ObterFreteEmbalagem( _prod, _tfre_id );
                        pedi.pedi_vlr_frete_kg = nVLR_FRETE;

                        PedidoItem item = pedi;
                        DB.Update<PedidoItem>( ref item );

                        nVLR_FRETE_TOT += ( nVLR_FRETE * pedi.pedi_qtde );
                    };
                    // Assigned before the panel is built, so a later failure, such as a missing
                    // TabFrete row, still keeps this total while the panel stays empty.
                    nVLR_TOT_FRETE_SIM = nVLR_FRETE_TOT;

                    // TOTALIZADOR DE FRETE - APENAS NA REGRA DA UF
                    Grid frmTotFrete = new Grid();
                    frmTotFrete.RowDefinitions.Add( new RowDefinition() );
                    frmTotFrete.ColumnDefinitions.Add( new ColumnDefinition() { Width = GridLength.Star } );
                    // Shows the total with four decimals, e.g. 1234.5 becomes "R$ 1,234.5000";
                    // group and decimal separators follow the current culture.
                    Label lblFrete_tot_uf = new Label { Text = "R$ " + nVLR_FRETE_TOT.ToString( "###,###,##0.0000" ), HorizontalTextAlignment = TextAlignment.Center };
                    frmTotFrete.Add( lblFrete_tot_uf, 0, 0 );
                    Frame frFrete = new Frame() { CornerRadius = 10, BackgroundColor = Microsoft.Maui.Graphics.Color.Parse( "White" ), Margin = new Thickness { Top = 5, Left = 5, Right = 5, Bottom = 5 } };
                    frFrete.Content = frmTotFrete;

                    // The summary frame is added only when the freight table's calculation rule is
                    // 2; the item updates and the stored total happen regardless of the rule.
                    if ( frete.tfre_regra_calc == 2 )
                    {
                        slFRETE_SIMULADO.Add( new Label { Text = "FRETE DO PEDIDO", HorizontalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold } );
                        slFRETE_SIMULADO.Add( frFrete );
                    };
                };
            };
        }
        catch ( Exception ex )
        {
            Console.WriteLine( ex );
        };
    }

    /// <summary>
    /// Splits nTT_FRETE across the items in proportion to pedi_vlr_item, rounding each share to
    /// four decimals and putting the rounding remainder on the last item. The same item objects are
    /// modified and returned inside a new list.
    /// </summary>
    List<PedidoItem> RatearFrete( List<PedidoItem> _items, double nTT_FRETE = 0 )
    {
        List<PedidoItem> ls = new List<PedidoItem>();
        try
        {
            double nTOTAL_MERC_ITENS = _items.Sum( x => x.pedi_vlr_item );
            double nTT_FRETE_ITENS = 0;
            double nTotPercent = 0;
            foreach ( PedidoItem dr in _items )
            {
                double nVLR = dr.pedi_vlr_item;
                // With zero or negative freight every item gets 0 and the remainder step below is
                // skipped.
                if ( nTT_FRETE > 0 )
                {
                    // Example: freight 10 over three items worth 1 each gives (1 / 3) * 10 rounded
                    // to 3.3333 per item.
                    nTotPercent = Math.Round( ( ( nVLR / nTOTAL_MERC_ITENS ) * nTT_FRETE ), 4 );
                }
                else
                {
                    nTotPercent = 0;
                };
                dr.pedi_vlr_frete = nTotPercent;
                ls.Add( dr );

                nTT_FRETE_ITENS += nTotPercent;
            };
            // The remainder is added to the last item's own share: continuing the example, 10 -
            // 9.9999 = 0.0001, so the last item ends with 3.3334 and the shares sum to exactly 10.
            double nDifRateio = nTT_FRETE - nTT_FRETE_ITENS;
            if ( nDifRateio != 0 && nTT_FRETE > 0 )
            {
                ls.Last().pedi_vlr_frete = nTotPercent + nDifRateio;
            };
        }
        catch ( Exception ex )
        {
            // With an empty item list and positive freight, Last() throws here, so the empty list
            // is returned.
            Console.WriteLine( ex );
        };
        return ls;
    }

    /// <summary>
    /// Decides the freight type for the order's destination, configures the freight-type picker and
    /// fleet switch to match, and returns the type, which is 1 when no location row is found.
    /// </summary>
    int ObterTipoFrete()
    {
        int nTIPO_FRETE = 1; // 1 - CIF PROPRIO | 2 - CIF TERCEIRO | 3 - FOB
        try
        {
            using ( SQLiteConnection conn = new SQLiteConnection( App.DatabaseLocation, true ) )
            {
                // Uses the city picked on screen when the city frame is visible and a city is
                // selected, otherwise the client's own UF and city; only company id, UF and city
                // are matched, and the first matching row decides.
                if ( fraCidade.IsVisible && ( pedf_cidade.SelectedItem != null ) )
                {
                    string _cidade = ( pedf_cidade.SelectedItem as TabFreteLoc ).tflo_cidade;
                    string _uf = ( pedf_cidade.SelectedItem as TabFreteLoc ).tflo_uf;

                    var db_tabFreteLoc = conn.Table<TabFreteLoc>().Where( t => t.tflo_tfre_emp_id == App.EMP.emp_id && t.tflo_uf == _uf && t.tflo_cidade == _cidade ).ToList();
                    if ( db_tabFreteLoc.Any() )
                    {
                        nTIPO_FRETE = db_tabFreteLoc.FirstOrDefault().tflo_tipo_frete;
                    };
                }
                else
                {
                    var db_tabFreteLoc = conn.Table<TabFreteLoc>().Where( t => t.tflo_tfre_emp_id == App.EMP.emp_id && t.tflo_uf == App.CLI.cli_uf && t.tflo_cidade == App.CLI.cli_cidade ).ToList();
                    if ( db_tabFreteLoc.Any() )
                    {
                        nTIPO_FRETE = db_tabFreteLoc.FirstOrDefault().tflo_tipo_frete;
                    };
                };
            };
            // Each known type gets its own option list with the first entry preselected and locks
            // the fleet switch, turning it on only for type 2; a type outside 1 to 3 leaves the
            // picker unchanged but is still returned.
            if ( nTIPO_FRETE == 1 )
            {
                List<TipoFrete> list = new List<TipoFrete>();
                list.Add( new TipoFrete { tfre_id = 1, tfre_descr = "CIF PRÓPRIO" } );
                list.Add( new TipoFrete { tfre_id = 3, tfre_descr = "FOB" } );
                list.Add( new TipoFrete { tfre_id = 4, tfre_descr = "FOB RETIRA" } );

                pedf_tfre_id.ItemsSource = list;
                pedf_tfre_id.ItemDisplayBinding = new Binding( "tfre_descr" );
                pedf_tfre_id.SelectedIndex = 0;

                lbTipoFrete.Text = "Frota PRÓPRIA";
                pedf_tipo_frete.IsToggled = false;
                pedf_tipo_frete.IsEnabled = false;
            };
            if ( nTIPO_FRETE == 2 )
            {
                List<TipoFrete> list = new List<TipoFrete>();
                list.Add( new TipoFrete { tfre_id = 2, tfre_descr = "CIF TERCEIRO" } );
                list.Add( new TipoFrete { tfre_id = 3, tfre_descr = "FOB" } );
                list.Add( new TipoFrete { tfre_id = 4, tfre_descr = "FOB RETIRA" } );

                pedf_tfre_id.ItemsSource = list;
                pedf_tfre_id.ItemDisplayBinding = new Binding( "tfre_descr" );
                pedf_tfre_id.SelectedIndex = 0;

                lbTipoFrete.Text = "Frota TERCEIROS";
                pedf_tipo_frete.IsToggled = true;
                pedf_tipo_frete.IsEnabled = false;
            };
            if ( nTIPO_FRETE == 3 )
            {
                List<TipoFrete> list = new List<TipoFrete>();
                list.Add( new TipoFrete { tfre_id = 1, tfre_descr = "CIF PRÓPRIO" } );
                list.Add( new TipoFrete { tfre_id = 2, tfre_descr = "CIF TERCEIRO" } );
                list.Add( new TipoFrete { tfre_id = 3, tfre_descr = "FOB" } );
                list.Add( new TipoFrete { tfre_id = 4, tfre_descr = "FOB RETIRA" } );

                pedf_tfre_id.ItemsSource = list;
                pedf_tfre_id.ItemDisplayBinding = new Binding( "tfre_descr" );
                pedf_tfre_id.SelectedIndex = 0;

                lbTipoFrete.Text = "Frota PRÓPRIA";
                pedf_tipo_frete.IsToggled = false;
                pedf_tipo_frete.IsEnabled = false;
            };
        }
        catch ( Exception ex )
        {
            Console.WriteLine( ex );
        };
        return nTIPO_FRETE;
    }

    /// <summary>
    /// TRAZER LISTA DE FRETE NO PEDIDO
    /// 1 - CIF | 2 - CIF TERCEIRO | 3 - FOB | 4 - FOB RETIRA
    /// </summary>
    void PosicionarTransp()
    {
        // Fills the carrier picker from the selected freight-type option and the search text in
        // edTRA_DESCR; nothing changes when no freight type is selected or its id is outside 1 to
        // 4.
        try
        {
            // The search text is upper-cased and later matched with an ordinal Contains, so only
            // upper-case parts of a carrier description can match it.
            string _where = Funcoes.Get_Str( edTRA_DESCR.Text ).ToUpper();

            if ( pedf_tfre_id.SelectedItem != null )
            {
                int nTIPO_FRETE = ( pedf_tfre_id.SelectedItem as TipoFrete ).tfre_id;

                // FROTA PROPRIA
                if ( nTIPO_FRETE == 1 )
                {
                    // Own fleet lists only the carrier whose id equals the sREGRA_TRA_CIF rule
                    // value.
                    int _tra_cif = Funcoes.Get_Int( sREGRA_TRA_CIF );
                    using ( SQLiteConnection conn = new SQLiteConnection( App.DatabaseLocation, true ) )
                    {
                        List<Transp> ls = conn.Table<Transp>().Where( x => x.tra_id == _tra_cif ).OrderBy( o => o.tra_descr ).ToList();
                        if ( !Funcoes.Vazio( _where ) )
                        {
                            ls = ls.Where( t => t.tra_descr.Contains( _where ) ).ToList();
                        };
                        pedf_tra_id.ItemsSource = ls;
                        pedf_tra_id.ItemDisplayBinding = new Binding( "tra_descr" );
                        pedf_tra_id.SelectedIndex = 0;
                    };
                };

                // FROTA TERCEIROS
                if ( nTIPO_FRETE == 2 )
                {
                    // Third-party fleet lists every carrier except the two rule carriers, sorted
                    // by description; type 3 below builds the same list.
                    int _tra_id_cif = Funcoes.Get_Int( sREGRA_TRA_CIF );
                    int _tra_id_fob = Funcoes.Get_Int( sREGRA_TRA_FOB );
                    using ( SQLiteConnection conn = new SQLiteConnection( App.DatabaseLocation, true ) )
                    {
                        List<Transp> ls = conn.Table<Transp>().Where( x => x.tra_id != _tra_id_cif && x.tra_id != _tra_id_fob ).OrderBy( o => o.tra_descr ).ToList();
                        if ( !Funcoes.Vazio( _where ) )
                        {
                            ls = ls.Where( t => t.tra_descr.Contains( _where ) ).ToList();
                        };
                        pedf_tra_id.ItemsSource = ls;
                        pedf_tra_id.ItemDisplayBinding = new Binding( "tra_descr" );
                        pedf_tra_id.SelectedIndex = 0;
                    };
                };

                // FOB
                if ( nTIPO_FRETE == 3 )
                {
                    int _tra_id_cif = Funcoes.Get_Int( sREGRA_TRA_CIF );
                    int _tra_id_fob = Funcoes.Get_Int( sREGRA_TRA_FOB );
                    using ( SQLiteConnection conn = new SQLiteConnection( App.DatabaseLocation, true ) )
                    {
                        List<Transp> ls = conn.Table<Transp>().Where( x => x.tra_id != _tra_id_cif && x.tra_id != _tra_id_fob ).OrderBy( o => o.tra_descr ).ToList();
                        if ( !Funcoes.Vazio( _where ) )
                        {
                            ls = ls.Where( t => t.tra_descr.Contains( _where ) ).ToList();
                        };
                        pedf_tra_id.ItemsSource = ls;
                        pedf_tra_id.ItemDisplayBinding = new Binding( "tra_descr" );
                        pedf_tra_id.SelectedIndex = 0;
                    };
                };

                // FOB RETIRA
                if ( nTIPO_FRETE == 4 )
                {
                    int _tra_id_cif = Funcoes.Get_Int( sREGRA_TRA_CIF );
                    int _tra_id_fob = Funcoes.Get_Int( sREGRA_TRA_FOB );
                    using ( SQLiteConnection conn = new SQLiteConnection( App.DatabaseLocation, true ) )
                    {
                        // Pickup offers only the two rule carriers, in descending description
                        // order, and preselects the first of them.
                        List<Transp> ls = conn.Table<Transp>().Where( x => x.tra_id == _tra_id_cif || x.tra_id == _tra_id_fob ).OrderByDescending( o => o.tra_descr ).ToList();
                        if ( !Funcoes.Vazio( _where ) )
                        {
                            ls = ls.Where( t => t.tra_descr.Contains( _where ) ).ToList();
                        };
                        pedf_tra_id.ItemsSource = ls;
                        pedf_tra_id.ItemDisplayBinding = new Binding( "tra_descr" );
                        pedf_tra_id.SelectedIndex = 0;
                    };
                };
            };
        }
        catch ( Exception ex )
        {
            // Any error is only logged; when it occurs before ItemsSource is set, the carrier
            // picker keeps its previous list.
            Console.WriteLine( ex );
        }
    }
}
