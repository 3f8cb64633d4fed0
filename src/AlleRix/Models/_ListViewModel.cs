/*
 * Carries per-row layout settings: three int column values, a LayoutOptions for each column and
 * one text alignment. StatementModel inherits these settings.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace AlleRix.Models
{
    public class _ListViewModel
    {
        public int ColumnOne { get; set; }
        public int ColumnTwo { get; set; }
        public int ColumnThree { get; set; }

        public LayoutOptions ColumnOneDirection { get; set; }
        public LayoutOptions ColumnTwoDirection { get; set; }
        public LayoutOptions ColumnThreeDirection { get; set; }

        public TextAlignment XTextAlignment { get; set; }
    }
}
