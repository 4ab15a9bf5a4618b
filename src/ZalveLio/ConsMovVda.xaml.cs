using SQLite;
using ZenroRix;
using ZenroRix.Models;
using ZenroRix.Aplicacao;
using System;
using ZenroRix.Services;
using Newtonsoft.Json;
using System.Net.Http;
using Plugin.Fingerprint;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Text;
using static System.Net.Mime.MediaTypeNames;
using ZalveLio;
using MailKit.Search;
#if ANDROID
using Android.OS;
using Android.App;
using Android;
using Android.Content;
using Plugin.Fingerprint;
using static Android.Provider.Telephony;
using Android.Provider;
using AndroidX.Core.Content;
using AndroidX.Core.App;
using Android.Widget;
using static Android.Content.ClipData;
#endif




namespace ZalveLio
{
    public class ConsMovVda : ContentPage
    {
        DataService _db = new DataService();

        Label lbCLI;
        ToolbarItem? btFILTER;
        ToolbarItem? btSYNC;

        SearchBar edFIND = new SearchBar
        {
            Text = "",
            Placeholder = "Pesquisar Cliente",
        };

        VerticalStackLayout lstMVDA = new VerticalStackLayout
        {
            Spacing = 5,
        };

        Picker dpSit = new Picker
        {
            Title = "Operação",
            IsVisible = true
        };

        Picker dpTop = new Picker
        {
            Title = "Top Vendas",
            IsVisible = true
        };

        VerticalStackLayout slMn = new VerticalStackLayout
        {
            Spacing = 5
        };

        Label lbTT = new Label
        {
            Text = "",
            HorizontalOptions = LayoutOptions.Center,
            FontAttributes = FontAttributes.Bold
        };

        VerticalStackLayout pnFIL = new VerticalStackLayout
        {
            Spacing = 5,
            IsVisible = false,
        };

        bool lInit = false;
        public ConsMovVda()
        {
            try
            {
                this.Title = "Consulta de Vendas";

                lbCLI = new Label
                {
                    Text = App.CLI.cli_fantasia,
                    Margin = new Thickness(5, 5),
                    FontAttributes = FontAttributes.Bold,
                };

                string s = Preferences.Get("cli_nome", "01");

                btFILTER = new ToolbarItem
                {
                    Text = "",
                    IconImageSource = "filter.png",
                };
                btFILTER.Clicked += (sender, e) =>
                {
                    pnFIL.IsVisible = !pnFIL.IsVisible;
                };
                pnFIL.IsVisible = true;
                ToolbarItems.Add(btFILTER);

                btSYNC = new ToolbarItem { Text = "", IconImageSource = "download.png" };
                btSYNC.Clicked += BtSYNC_Clicked;
                ToolbarItems.Add(btSYNC);

                dpSit.Items.Add("0.Todos");
                dpSit.Items.Add("1.Vendas");
                dpSit.Items.Add("2.Bonificações");
                dpSit.Items.Add("3.Devoluções");

                dpTop.Items.Add("0.Todos");
                dpTop.Items.Add("1.Top 10 Maiores Vendas");
                dpTop.Items.Add("2.Top 10 Menores Vendas");

                var gridDP = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition(),
                        new RowDefinition()
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { },
                        new ColumnDefinition { }
                    }
                };
                gridDP.Add(dpSit, 0, 0);
                gridDP.Add(dpTop, 1, 0);

                var gridFD = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition()
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { }
                    }
                };
                gridFD.Add(edFIND, 0, 0);


                pnFIL.Children.Add(gridDP);
                pnFIL.Children.Add(gridFD);

                var vsTT = new VerticalStackLayout
                {
                    Children =
                    {
                        new Label
                        {
                            Text = "TOTAL",
                            HorizontalOptions = LayoutOptions.Center

                        }
                    }
                };

                var vsTTV = new VerticalStackLayout
                {
                    Children =
                    {
                        lbTT
                    }
                };


                slMn.Children.Add(vsTT);
                slMn.Children.Add(vsTTV);


                dpSit.SelectedIndexChanged += dpSit_Select;
                dpTop.SelectedIndexChanged += dpTop_Select;
                edFIND.TextChanged += EdFIND_TextChanged;

                var scrollView = new ScrollView();
                this.Content = scrollView;

                var stack = new VerticalStackLayout
                {
                    Padding = new Thickness(5),
                    Children =
                    {
                        lbCLI,
                        pnFIL,
                        slMn,
                        lstMVDA,
                    }
                };
                scrollView.Content = stack;
                dpSit.SelectedIndex = 0;
                dpTop.SelectedIndex = 0;

                lInit = true;
                CONSULTAR();
            }
            catch (Exception ex)
            {
                Funcoes.Aviso(ex.Message);
            }
        }

        private void dpSit_Select(object? sender, EventArgs e)
        {
            CONSULTAR();
        }

        private void dpTop_Select(object? sender, EventArgs e)
        {
            CONSULTAR();
        }
        private void EdFIND_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (edFIND.Text.Length >= 3)
            {
                CONSULTAR();
            }
            else
            if (edFIND.Text.Length == 0)
            {
                CONSULTAR();
            }
        }

        public void CONSULTAR()
        {
            try
            {
                if (lInit == false)
                {
                    return;
                }

                string[] SIT = (dpSit.SelectedItem as string).Split('.');
                string[] TOP = (dpTop.SelectedItem as string).Split('.');
                Get_MVDA(int.Parse(SIT[0]), int.Parse(TOP[0]), edFIND.Text);
            }
            catch (Exception)
            {

            }
        }

        public void Get_MVDA(int tipo, int top, string nome)
        {
            try
            {
                Funcoes.ShowPopup("Aguarde...");
                nome = nome.ToUpper();

                using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
                {
                    StringBuilder sql = new StringBuilder();
                    List<object> parametros = new List<object>();

                    sql.Clear();
                    sql.AppendLine("SELECT");
                    sql.AppendLine("    mvda_cli_id        as mvda_cli_id");//0
                    sql.AppendLine("   ,mvda_cli_nome      as mvda_cli_nome");//1
                    sql.AppendLine("   ,mvda_cli_fantasia  as mvda_cli_fantasia");//2
                    sql.AppendLine("   ,mvda_nf            as mvda_nf");//3
                    sql.AppendLine("   ,fpg_descr          as mvda_forma_descr");
                    sql.AppendLine("   ,cvto_descr         as mvda_cvto_descr");
                    sql.AppendLine("   ,mvda_dta_emis      as mvda_dta_emis");
                    sql.AppendLine("   ,sum(mvda_vlr_item) as mvda_vlr_item");
                    sql.AppendLine("   ,sum(mvda_qtde)     as mvda_qtde");
                    sql.AppendLine("FROM");
                    sql.AppendLine("    MovVda");
                    sql.AppendLine("Left Join FormaPgto On fpg_emp_id = mvda_pedf_emp_id and fpg_id = mvda_forma");
                    sql.AppendLine("Left Join CondVcto On cvto_emp_id = mvda_pedf_emp_id and cvto_id = mvda_cvto_id");

                    sql.AppendLine("WHERE");
                    sql.AppendLine($"    mvda_pedf_emp_id = {App.EMP.emp_id}");

                    if (App.CLI.cli_id > 0)
                    {
                        sql.AppendLine($"and mvda_cli_id = {App.CLI.cli_id}");
                    }
                    if (tipo > 0)
                    {
                        sql.AppendLine($"and mvda_tipo = {tipo.ToString()}");
                    }


                    if (!Funcoes.Vazio(nome.Trim()))
                    {
                        sql.AppendLine("and mvda_cli_fantasia like ?");
                        parametros.Add($"%{nome}%");
                    }

                    sql.AppendLine("GROUP BY");
                    sql.AppendLine("    mvda_cli_id");
                    sql.AppendLine("   ,mvda_cli_nome");
                    sql.AppendLine("   ,mvda_cli_fantasia");
                    sql.AppendLine("   ,mvda_nf");
                    sql.AppendLine("   ,fpg_descr");
                    sql.AppendLine("   ,cvto_descr");
                    sql.AppendLine("   ,mvda_dta_emis");

                    List<TotalMvda> consulta = conexao.Query<TotalMvda>(sql.ToString(), parametros.ToArray());

                    string opOrdena = Preferences.Get("mvda_order", "01");
                    string cliOrdena = Preferences.Get("cli_nome", "01");

                    if (opOrdena.Substring(0, 2) == "01")
                    {
                        if (cliOrdena.Substring(0, 2) == "01")
                        {
                            consulta = consulta
                           .OrderBy(o => o.mvda_cli_nome)
                           .ToList();
                        }
                        else
                        {
                            consulta = consulta
                           .OrderBy(o => o.mvda_cli_fantasia)
                           .ToList();
                        }
                    }
                    if (opOrdena.Substring(0, 2) == "02")
                    {
                        consulta = consulta.OrderByDescending(o => o.mvda_nf).ToList();
                    }
                    if (opOrdena.Substring(0, 2) == "03")
                    {
                        consulta = consulta.OrderByDescending(x => x.mvda_vlr_item).ToList();
                    }

                    if (top == 1)
                    {
                        consulta = consulta.OrderByDescending(x => x.mvda_vlr_item).Take(10).ToList();
                        consulta = consulta.OrderByDescending(x => x.mvda_vlr_item).ToList();
                    }

                    if (top == 2)
                    {
                        consulta = consulta.OrderBy(x => x.mvda_vlr_item).Take(10).ToList();
                        consulta = consulta.OrderBy(x => x.mvda_vlr_item).ToList();
                    }


                    conexao.Close();

                    lstMVDA.Children.Clear();
                    if (!Funcoes.Vazio(nome) || top > 0 || App.CLI != null)
                    {
                        var exibir = consulta.Take(50).ToList();

                        foreach (TotalMvda item in exibir)
                        {

                            var tapGestureRecognizer = new TapGestureRecognizer();
                            tapGestureRecognizer.Tapped += async (s, e) =>
                            {
                                (s as VerticalStackLayout).BackgroundColor = Color.Parse("WhiteSmoke");

                                int _nf = Funcoes.Get_Int((s as VerticalStackLayout).AutomationId);

                                var movvda = DB.GetTable<MovVda>().Where(x => x.mvda_nf == _nf).FirstOrDefault();
                                if (movvda is not null)
                                {
                                    await Navigation.PushAsync(new DetMovVda(movvda));

                                }
                            };

                            var gridDet = new Grid
                            {
                                RowDefinitions =
                                {
                                    new RowDefinition(),
                                    new RowDefinition(),
                                    new RowDefinition(),
                                },
                                ColumnDefinitions =
                                {
                                    new ColumnDefinition(),
                                    new ColumnDefinition()
                                }
                            };
                            gridDet.Add(new Label
                            {
                                Text = $"NF {item.mvda_nf}",
                                HorizontalOptions = LayoutOptions.Start
                            }, 0, 0);
                            gridDet.Add(new Label
                            {
                                Text = $"Emissão {Funcoes.Get_Date(item.mvda_dta_emis,"dd/MM/yyyy")}",
                                HorizontalOptions = LayoutOptions.End
                            }, 1, 0);
                            gridDet.Add(new Label
                            {
                                Text = $"Vols {item.mvda_qtde.ToString("#0")}",
                                HorizontalOptions = LayoutOptions.Start
                            }, 0, 1);
                            gridDet.Add(new Label
                            {
                                Text = $"Valor {item.mvda_vlr_item.ToString("c2")}",
                                HorizontalOptions = LayoutOptions.End
                            }, 1, 1);
                            gridDet.Add(new Label
                            {
                                Text = $"Forma {item.mvda_forma_descr}",
                                HorizontalOptions = LayoutOptions.Start
                            }, 0, 2);
                            gridDet.Add(new Label
                            {
                                Text = $"Condição {item.mvda_cvto_descr}",
                                HorizontalOptions = LayoutOptions.End
                            }, 1, 2);

                            var lay1 = new VerticalStackLayout
                            {
                                AutomationId = item.mvda_nf.ToString(),
                                Children =
                                    {

                                        new Grid
                                        {
                                            RowDefinitions =
                                            {
                                                new RowDefinition()
                                            },
                                            ColumnDefinitions =
                                            {
                                                new ColumnDefinition()
                                            },

                                            Children =
                                            {
                                                new Label
                                                {
                                                    Text = item.mvda_cli_nome,
                                                    VerticalTextAlignment = TextAlignment.Center,
                                                    FontAttributes = FontAttributes.Bold
                                                }
                                            }
                                        },
                                        gridDet,
                                    }

                            };

                            lay1.GestureRecognizers.Add(tapGestureRecognizer);

                            var vs = new Border
                            {
                                Content = lay1
                            };

                            lstMVDA.Add(vs);
                        }

                    }

                    var soma = consulta.Sum(x => x.mvda_vlr_item);
                    lbTT.Text = soma.ToString("R$ ###,###,###,##0.00");


                    Funcoes.HidePopup();
                }
            }
            catch (Exception ex)
            {
                Funcoes.HidePopup();
                Console.WriteLine(ex.Message);
            }
        }

        private async void BtSYNC_Clicked(object? sender, EventArgs e)
        {
            try
            {
                
                if (await Funcoes.Sn("Carga de Dados", "CONFIRMA A CARGA DE MOVIMENTO DE VENDAS?"))
                {
                    await Carga_MVDA();
                    CONSULTAR();
                }
            }
            catch (Exception)
            {
                
            }
        }

        private async Task Carga_MVDA()
        {
            try
            {
                Funcoes.ShowPopup("Aguarde. Sincronizando Vendas...");

                using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
                {
                    List<MovVda> consulta = JsonConvert.DeserializeObject<List<MovVda>>(await _db.Get_Data("movvda", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));
                    conexao.DropTable<MovVda>();
                    conexao.CreateTable<MovVda>();
                    conexao.DeleteAll<MovVda>();
                    int nregs = conexao.InsertAll(consulta);

                    Funcoes.HidePopup();
                    await Funcoes.Mensagem($"{nregs.ToString()} MOVIMENTOS SINCRONIZADOS !!!", "ATENÇÃO");
                }
            }
            catch (Exception ex)
            {
                Funcoes.HidePopup();
                Console.WriteLine(ex.ToString());
            }
        }


        private void BtFILTER_Clicked(object? sender, EventArgs e)
        {
            pnFIL.IsVisible = !pnFIL.IsVisible;
        }

    }
}
