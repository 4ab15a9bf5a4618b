using System.Data;
using System.Globalization;
using ZenroRix.Aplicacao;
using ZenroRix.Models;

namespace ZenroRix.Tests;

/// <summary>The rules of Utils and Validacao that the pages rest on.</summary>
public class UtilsTests
{
    /// <summary>Controls need a dispatcher on the thread that makes them; this one runs work at once.</summary>
    sealed class InlineDispatcher : IDispatcher, IDispatcherProvider
    {
        public bool IsDispatchRequired => false;
        public bool Dispatch(Action action) { action(); return true; }
        public bool DispatchDelayed(TimeSpan delay, Action action) { action(); return true; }
        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
        public IDispatcher GetForCurrentThread() => this;
    }

    static UtilsTests() => DispatcherProvider.SetCurrent(new InlineDispatcher());

    [Fact]
    public void JsonToDataTable_ReadsRowsOfTheQueryAnswer_AndDatatableToList_MapsThemByName()
    {
        var dt = Utils.JsonToDataTable("{\"turno\":[{\"TUR_ID\":7,\"tur_descr\":\"GERAL\",\"tur_hora_ini\":8.5,\"extra\":\"x\"},{\"tur_id\":\"8\",\"tur_descr\":null,\"tur_hora_ini\":\"13.25\"}]}");
        Assert.Equal(2, dt.Rows.Count);
        Assert.True(dt.Columns.Contains("extra"));

        var turnos = Utils.DatatableToList<Turno>(dt);
        Assert.Equal(new[] { 7, 8 }, turnos.Select(t => t.tur_id));
        Assert.Equal(new[] { 8.5, 13.25 }, turnos.Select(t => t.tur_hora_ini));
        Assert.Equal("GERAL", turnos[0].tur_descr);
        Assert.Null(turnos[1].tur_descr);

        Assert.Empty(Utils.JsonToDataTable("not json").Rows);
        Assert.Empty(Utils.JsonToDataTable("").Rows);
    }

    [Fact]
    public void AddMask_KeepsTheTextInItsMask()
    {
        CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
        Entry Masked(string mask, params string[] typed)
        {
            var e = new Entry();
            Utils.AddMask(e, mask, "");
            foreach (var t in typed) e.Text = t;
            return e;
        }
        Entry Typed(string mask, string keys)
        {
            var e = Masked(mask);
            foreach (var k in keys) e.Text += k;
            return e;
        }

        Assert.Equal("12.345.678/0001-95", Masked("XX.XXX.XXX/XXXX-XX", "12345678000195").Text);
        Assert.Equal("(11) 9 8765.4321", Masked("(XX) X XXXX.XXXX", "11987654321").Text);
        Assert.Equal("01310-100", Masked("XXXXX-XXX", "013101009999").Text);
        Assert.Equal("123", Masked("integer", "1a2b3").Text);
        Assert.Equal("1.234,56", Typed("currency", "123456").Text);
        Assert.Equal("-5,00", Masked("percent", "-5,00").Text);

        var again = Masked("integer", "12");
        Utils.AddMask(again, "XX-XX", "");
        again.Text = "1234";
        Assert.Equal("12-34", again.Text);
    }

    [Fact]
    public void TwoLetters_GivesTheInitialsOfFirstAndLastName()
    {
        Assert.Equal("JS", Utils.TwoLetters("joão da silva"));
        Assert.Equal("AN", Utils.TwoLetters("ANA"));
        Assert.Equal("", Utils.TwoLetters(null));
    }

    [Fact]
    public void Validacao_ChecksCpfAndCnpjDigits()
    {
        Assert.True(Validacao.CheckCpf("529.982.247-25"));
        Assert.False(Validacao.CheckCpf("529.982.247-24"));
        Assert.False(Validacao.CheckCpf("111.111.111-11"));
        Assert.True(Validacao.CheckCnpj("11.222.333/0001-81"));
        Assert.False(Validacao.CheckCnpj("11.222.333/0001-82"));
        Assert.False(Validacao.CheckCnpj(""));
    }
}
