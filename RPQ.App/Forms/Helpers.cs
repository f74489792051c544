/*
 * Provides helpers for list and combo controls. ItemCombo pairs a value with its display text.
 * ComboHelper fills a read-only combo with every value of an enum, labelled by Descripcion, then
 * reads or selects by value.
 */
using RPQ.Domain;

namespace RPQ.App.Forms;

public sealed class ItemCombo<T>
{
    public required T Valor { get; init; }
    public required string Texto { get; init; }
    /// <summary>
    /// Fallback text for controls that show items without a DisplayMember.
    /// </summary>
    public override string ToString() => Texto;
}

public static class ComboHelper
{
    public static void CargarEnum<T>(ComboBox combo) where T : Enum
    {
        combo.DropDownStyle = ComboBoxStyle.DropDownList;
        // Bound at once, so a later SeleccionarEnum is not reset when the form binds its controls.
        combo.BindingContext = new BindingContext();
        combo.DisplayMember = nameof(ItemCombo<T>.Texto);
        combo.DataSource = Enum.GetValues(typeof(T))
            .Cast<T>()
            .Select(v => new ItemCombo<T> { Valor = v, Texto = v.Descripcion() })
            .ToList();
    }

    /// <summary>
    /// Requires a selected ItemCombo&lt;T&gt;. With no selection, the cast yields null and reading
    /// Valor throws.
    /// </summary>
    public static T ValorSeleccionado<T>(ComboBox combo)
        => ((ItemCombo<T>)combo.SelectedItem!).Valor;

    /// <summary>
    /// Compares each item with the default equality comparer. If no item matches, the current
    /// selection is left unchanged.
    /// </summary>
    public static void SeleccionarEnum<T>(ComboBox combo, T valor) where T : Enum
    {
        foreach (var item in combo.Items)
        {
            if (EqualityComparer<T>.Default.Equals(((ItemCombo<T>)item).Valor, valor))
            {
                combo.SelectedItem = item;
                return;
            }
        }
    }
}
