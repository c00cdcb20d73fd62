/*
 * Builds the custom address attribute XML for one address section of a posted form. It walks every
 * address attribute the service returns and reads the form field named for that section and
 * attribute. Each selected or entered value is appended through the attribute parser. The result
 * starts empty and stays empty when nothing is chosen.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Nop.Core.Domain.Catalog;
using Nop.Services.Common;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Extensions
{
	public static class AttributeParserHelper
	{
		/// <summary>
		/// addressType is the field prefix: for "billing" and attribute id 7 the field read is
		/// "billing_address_attribute_7".
		/// </summary>
		public static async Task<string> ParseCustomAddressAttributesForAddressTypeAsync(this IFormCollection form, IAddressAttributeParser addressAttributeParser, IAddressAttributeService addressAttributeService, string addressType)
		{
			if (form == null)
				throw new ArgumentNullException(nameof(form));

			// Each AddAddressAttribute call returns the grown XML, which is reassigned here so
			// values accumulate across attributes.
			string attributesXml = "";
			var attributes = await addressAttributeService.GetAllAddressAttributesAsync();

			foreach (var attribute in attributes)
			{
				string controlId = $"{addressType}_address_attribute_{attribute.Id}";
				switch (attribute.AttributeControlType)
				{
					case AttributeControlType.DropdownList:
					case AttributeControlType.RadioList:
						{
							var ddlAttributes = form[controlId];
							if (!StringValues.IsNullOrEmpty(ddlAttributes))
							{
								// int.Parse throws FormatException on non-numeric input, and an id
								// of 0 or less adds nothing.
								var selectedAttributeId = int.Parse(ddlAttributes);
								if (selectedAttributeId > 0)
								{
									attributesXml = addressAttributeParser.AddAddressAttribute(attributesXml, attribute, selectedAttributeId.ToString());
								}
							}
						}
						break;
					case AttributeControlType.Checkboxes:
						{
							var cblAttributes = form[controlId];
							if (!StringValues.IsNullOrEmpty(cblAttributes))
							{
								// Several checked boxes arrive as several values, which
								// StringValues.ToString joins with commas. For example "3,5" adds
								// ids 3 and 5, and empty entries are dropped.
								var anyValueSelected = cblAttributes.ToString();

								foreach (var item in anyValueSelected.Split(new[] { ',' },
									StringSplitOptions.RemoveEmptyEntries))
								{
									var selectedAttributeId = int.Parse(item);
									if (selectedAttributeId > 0)
										attributesXml = addressAttributeParser.AddAddressAttribute(attributesXml, attribute, selectedAttributeId.ToString());
								}
							}
						}
						break;
					case AttributeControlType.ReadonlyCheckboxes:
						{
							//Readonly checkboxes attribute have checked and disabled attribute. Disabled attribute doesn't send value on submit. So we have to send value to server ourselves.
							var attributeValues = await addressAttributeService.GetAddressAttributeValuesAsync(attribute.Id);
							// The form is not read here; every value flagged IsPreSelected is
							// added.
							foreach (var selectedAttributeId in attributeValues
								.Where(v => v.IsPreSelected)
								.Select(v => v.Id)
								.ToList())
							{
								attributesXml = addressAttributeParser.AddAddressAttribute(attributesXml, attribute, selectedAttributeId.ToString());
							}
						}
						break;
					case AttributeControlType.TextBox:
					case AttributeControlType.MultilineTextbox:
						{
							var txtAttribute = form[controlId];
							if (!StringValues.IsNullOrEmpty(txtAttribute))
							{
								// Emptiness is checked before trimming, so whitespace-only input
								// is still added as an empty string.
								var enteredText = txtAttribute.ToString().Trim();
								attributesXml = addressAttributeParser.AddAddressAttribute(attributesXml,
									attribute, enteredText);
							}
						}
						break;
				}
			}
			// Control types without a case in the switch contribute nothing.
			return attributesXml;

		}
	}
}
