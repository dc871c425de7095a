/*
 * Combo box entry that shows Name as its text while carrying an Id and DataRow.
 */
using System.Data;

namespace SimplePackingDesktop
{
    internal class CommonItemComboBoxItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DataRow DataRow { get; set; }
        public override string ToString()
        {
            return Name;
        }
    }
}
