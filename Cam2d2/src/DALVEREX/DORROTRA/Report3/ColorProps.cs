/*
 * Exposes only ForeColor, BackColor and Alignment of a barcode control to a PropertyGrid, reading
 * and writing the control itself on each access.
 */
using System.Drawing;
using TXTextControl.Barcode;

namespace DALVEREX.DORROTRA.Report3;

internal class ColorProps
{
	private TXBarcodeControl bc;

	public Color ForeColor
	{
		get
		{
			return bc.ForeColor;
		}
		set
		{
			bc.ForeColor = value;
		}
	}

	public Color BackColor
	{
		get
		{
			return bc.BackColor;
		}
		set
		{
			bc.BackColor = value;
		}
	}

	public Alignment Alignment
	{
		get
		{
			return bc.Alignment;
		}
		set
		{
			bc.Alignment = value;
		}
	}

	public ColorProps(TXBarcodeControl bc)
	{
		this.bc = bc;
	}
}
