using System;
using System.Data;

// The look of one part of a report's grid, from its web_grid_properties rows: kind CH (column header, wrd_id),
// CGH (column group header, wcgh_id), GRP (group row), GRPT (group total row), RPT (report total row), RW (data cell).
// A row for the id wins over the kind's row with id 0; for RW, a matching conditional style wins over both.
public class GridProperties
{
    public string ForeColor = "";
    public string BackColor = "";
    public bool FontBold;
    public bool FontItalic;
    public bool FontStrikeout;
    public string CellToolTip = "";
    public int Blink;

    public GridProperties(string kind, int id, DataTable properties) : this(kind, id, properties, null)
    {
    }

    public GridProperties(string kind, int id, DataTable properties, DataRow[] conditional)
    {
        DataRow[] dr = new DataRow[0];
        if (conditional != null && conditional.Length > 0)
            dr = properties.Select("wgp_id=" + conditional[0]["style"]);
        if (dr.Length == 0)
            dr = properties.Select("wgp_kind='" + kind + "' and wgp_ref_id=" + id);
        if (dr.Length == 0)
            dr = properties.Select("wgp_kind='" + kind + "' and wgp_ref_id=0");
        if (dr.Length == 0)
            return;
        ForeColor = dr[0]["wgp_fore_color"].ToString();
        BackColor = dr[0]["wgp_back_color"].ToString();
        FontBold = (bool)dr[0]["wgp_font_bold"];
        FontItalic = (bool)dr[0]["wgp_font_italic"];
        FontStrikeout = (bool)dr[0]["wgp_font_strikeout"];
        CellToolTip = dr[0]["wgp_tooltip"].ToString();
        Blink = Convert.ToInt32(dr[0]["wgp_blink"]);
    }
}
