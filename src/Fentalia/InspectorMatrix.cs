/*
 * Stores a rows-by-cols grid in one flat serialized array, read and written through a flat index
 * or a row and column pair. Subclasses pass themselves as TSuccessor so the New factories return
 * the concrete type. The attribute class only stores the default dimensions and resize flag given
 * to its constructor.
 */
using UnityEngine;

namespace Fentalia {
	public class InspectorMatrix<TSuccessor, TElement> where TSuccessor : InspectorMatrix<TSuccessor, TElement>, new() {

		[SerializeField]
		protected TElement[] _data;
		[SerializeField]
		protected int _rows;
		[SerializeField]
		protected int _cols;
		
		public static TSuccessor New(int rows, int cols) {
			TSuccessor result = new TSuccessor();
			result._data = new TElement[rows * cols];
			result._rows = rows;
			result._cols = cols;
			
			return result;
		}

		/// <summary>
		/// The array is kept as given, not copied; its length should equal rows * cols.
		/// </summary>
		public static TSuccessor New(TElement[] data, int rows, int cols) {
			TSuccessor result = new TSuccessor();
			result._data = data;
			result._rows = rows;
			result._cols = cols;
			
			return result;
		}

		// length
		public int Count {
			get
			{
				return _data.Length;
			}
		}

		public int Rows {
			get
			{
				return _rows;
			}
		}

		public int Cols {
			get
			{
				return _cols;
			}
		}

		public TElement[] RawData {
			get {
				return _data;
			}
		}

		// matrix[cols * row_index + col_index] : row major
		public TElement this[int index]
		{
			get
			{
				return _data[index];
			}
			set 
			{
				_data[index] = value;
			}
		}

		// matrix[row_index, col_index]
		public TElement this[int row, int col]
		{
			// Row-major: with 3 columns, row 1 column 2 reads flat slot 3 * 1 + 2 = 5.
			get
			{
				return _data[_cols * row + col];
			}
			set 
			{
				_data[_cols * row + col] = value;
			}
		}
	}

	public class InspectorMatrixAttribute : PropertyAttribute {
		public int DefaultRows {
			get;
			private set;
		}

		public int DefaultCols {
			get;
			private set;
		}

		public bool IsResizeable {
			get;
			private set;
		}  

		public InspectorMatrixAttribute(int defaultRows = 0, int defaultCols = 0, bool isResizeable = true) {
			this.DefaultRows = defaultRows;
			this.DefaultCols = defaultCols;
			this.IsResizeable = isResizeable;
		}  
	}
}
