using ZenroRix.Aplicacao;
using Microsoft.Maui.Controls.StyleSheets;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Maui.Graphics;
using System.Threading.Tasks;

using System;
#if WINDOWS
using Microsoft.Maui.Platform;
#endif

using static Microsoft.Maui.ApplicationModel.Permissions;

namespace ZenroRix
{
    public class Preferencia : ContentPage
    {

        Funcoes fx = new Funcoes();

        Picker dp01 = new Picker();
        Picker dp01a = new Picker();
        Picker dp02 = new Picker();
        Picker dp03 = new Picker();
        Picker dp04 = new Picker();
        Picker dp05 = new Picker();
        Picker dp06 = new Picker();
        Button btSALVAR = new Button();


        public Preferencia()
        {
            Title = "Preferências de Usuários";

            try
            {
                dp01 = new Picker()
                {
                    IsVisible = true
                };
                dp01.Items.Add("01.Nome do Cliente");
                dp01.Items.Add("02.Número do Pedido (Decrescente)");

                dp01a = new Picker()
                {
                    IsVisible = true
                };
                dp01a.Items.Add("01.Dia Atual");
                dp01a.Items.Add("02.Mês Atual");


                dp02 = new Picker()
                {
                    IsVisible = true
                };
                dp02.Items.Add("01.Nome do Produto");
                dp02.Items.Add("02.Código do Produto");
                dp02.Items.Add("03.Sequência (Decrescente)");

                dp03 = new Picker() 
                { 
                    IsVisible = true 
                };
                dp03.Items.Add("01.Nome do Cliente");
                dp03.Items.Add("02.NF (Decrescente)");
                dp03.Items.Add("03.Valor NF (Decrescente)");

                dp04 = new Picker()
                {
                    IsVisible = true
                };
                dp04.Items.Add("01.Razão Social");
                dp04.Items.Add("02.Fantasia");
                dp04.Items.Add("03.Detalhes");
                dp04.Items.Add("04.Sequência Visita");

                dp05 = new Picker()
                {
                    IsVisible = true
                };
                dp05.Items.Add("01.Sim");
                dp05.Items.Add("02.Não");

                dp06 = new Picker()
                {
                    IsVisible = true
                };
                dp06.Items.Add("01.Ficar na Cesta");
                dp06.Items.Add("02.Voltar para Listagem");


                #region " Layout "

                var pagever = new VerticalStackLayout { Spacing = 10 };
                pagever.Add(new Label { Text = "Ordem na Consulta de Pedidos" });
                pagever.Add(dp01);
                pagever.Add(new Label { Text = "Filtro de Data em Pedidos" });
                pagever.Add(dp01a);

                pagever.Add(new Label { Text = "Ordem na Consulta de Produtos do Pedido" });
                pagever.Add(dp02);

                pagever.Add(new Label { Text = "Ordem no Histórico de Vendas" });
                pagever.Add(dp03);

                pagever.Add(new Label { Text = "Descrição do Cliente" });
                pagever.Add(dp04);

                pagever.Add(new Label { Text = "Visualizar Pedidos Cancelados" });
                pagever.Add(dp05);

                pagever.Add(new Label { Text = "Ação ao Incluir Item no Pedido" });
                pagever.Add(dp06);

                Button button = new Button
                {
                    Text = "SALVAR PREFERÊNCIAS",
                    Margin = new Thickness(0, 30, 0, 0),
                    ImageSource = "check.png"
                };
                button.Clicked += async (s, e) => { 
                    await SALVAR_PREFERENCIAS();
                    Navigation.PopAsync();
                };
                pagever.Children.Add(button);

                if (Preferences.ContainsKey("push_key"))
                {
                    var xx = new VerticalStackLayout();

                    xx.Children.Add(new Label
                    {
                        Text = "CHAVE DE NOTIFICAÇÕES",
                        TextColor = Color.Parse("DarkBlue"),
                    });
                    xx.Children.Add(new Label
                    {
                        Text = Preferences.Get("push_key", ""),
                    });

                    pagever.Children.Add(xx);
                }

                var scrollView = new ScrollView();
                Content = scrollView;

                var pageversc = new VerticalStackLayout
                {
                    Padding = new Thickness(10),
                    Spacing = 10
                };
                pageversc.Children.Add(pagever);
                scrollView.Content = pageversc;
                #endregion

                RECUPERAR_PREFERENCIAS();
            
            }
            catch (Exception)
            {

            }
        }

        private async Task SALVAR_PREFERENCIAS()
        {
            try
            {
                string _senderKey = "";
                if (Preferences.ContainsKey("push_key"))
                {
                    _senderKey = Preferences.Get("push_key", "");
                }

                Preferences.Default.Set<string>("pedf_order", dp01.SelectedItem.ToString());
                Preferences.Default.Set<string>("pedf_dta_fil", dp01a.SelectedItem.ToString());
                Preferences.Default.Set<string>("pedi_order", dp02.SelectedItem.ToString());
                Preferences.Default.Set<string>("mvda_order", dp03.SelectedItem.ToString());
                Preferences.Default.Set<string>("cli_nome", dp04.SelectedItem.ToString());
                Preferences.Default.Set<string>("pedf_view_canc", dp05.SelectedItem.ToString());
                Preferences.Default.Set<string>("pedf_inc_prod", dp06.SelectedItem.ToString());

                Preferences.Default.Set<string>("push_key", _senderKey);

                await Funcoes.Mensagem("PREFERÊNCIAS SALVAS", "ATENÇÃO");

            }
            catch (Exception)
            {

            }
        }

        private void RECUPERAR_PREFERENCIAS()
        {
            try
            {
                dp01.PosicionaPicker(Preferences.Default.Get<string>("pedf_order", "01.Nome do Cliente"));

                dp01a.PosicionaPicker(Preferences.Default.Get<string>("pedf_dta_fil", "01.Dia Atual"));

                dp02.PosicionaPicker(Preferences.Default.Get<string>("pedi_order", "01.Nome do Produto"));

                dp03.PosicionaPicker(Preferences.Default.Get<string>("mvda_order", "01.Nome do Cliente"));

                dp04.PosicionaPicker(Preferences.Default.Get<string>("cli_nome", "01.Razão Social"));

                dp05.PosicionaPicker(Preferences.Default.Get<string>("pedf_view_canc", "02.Não"));

                dp06.PosicionaPicker(Preferences.Default.Get<string>("pedf_inc_prod", "01.SIM"));

            }
            catch (Exception)
            {
   
            }
        }

    }
}
