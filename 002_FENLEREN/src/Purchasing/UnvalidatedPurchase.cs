/*
 * Pairs a product with its raw receipt string and records, in call order and with duplicates kept,
 * the name of each validation it passes. GetValidationsPassed returns a new array each call.
 * ToString appends the names, so product "gems", receipt "r1" and passes "local" then "server"
 * give "gems, receipt: r1, local, server".
 */
using System;
using System.Collections.Generic;

namespace FENLEREN.Purchasing
{
	public class UnvalidatedPurchase
	{
		private ProductMetadata m_Product;
		private string m_Receipt;
		private List<String> m_ValidationsPassed = new List<string>();

		public UnvalidatedPurchase(ProductMetadata product, string receipt)
		{
			m_Product = product;
			m_Receipt = receipt;
		}

		public void PassedValidation(string validationType)
		{
			m_ValidationsPassed.Add(validationType);
		}

		public String[] GetValidationsPassed()
		{
			return m_ValidationsPassed.ToArray();
		}

		public override string ToString()
		{
			var asString = m_Product.product_id + ", receipt: " + m_Receipt;
			for (int i = 0; i < m_ValidationsPassed.Count; ++i)
			{
				asString += ", " + m_ValidationsPassed[i];
			}

			return asString;
		}
	}
}
