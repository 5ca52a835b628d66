/*
 * Tests the models that wrap document entities: unit conversion in a line's quantity, how
 * DocumentModel.GetEntity writes line and allocation edits back into the entity it wraps, and
 * change notification for the customer.
 */
using System.ComponentModel;
using Shared.Common.Models;
using Shared.Data.Entities;

namespace Shared.Tests;

public class ModelTests
{
    [Fact]
    public void LineQuantityConvertsAllocationUnits()
    {
        UOM unit = new() { Id = Guid.NewGuid() }, box = new() { Id = Guid.NewGuid() };
        var product = new Product { UOM = unit, ProductUoms = [new() { UOM = box, Factor = 12 }] };
        // The line counts in boxes, which hold 12 of the product's base unit.
        var line = new DocumentLineModel { Product = new(product), UOM = box };
        // 1 box + 6 units + 6 of no unit (counted as units) = 1.5 + 0.5 boxes.
        line.DocumentLineAllocations.AddRange([new() { UOM = box, Quantity = 1 }, new() { UOM = unit, Quantity = 6 }, new() { Quantity = 6 }]);

        line.RecalculateQuantity();

        Assert.Equal(2m, line.Quantity);
    }

    [Fact]
    public void GetEntityCarriesLineAndAllocationEdits()
    {
        // The model drops the first line and adds one. On the kept line it drops the first
        // allocation and adds one. GetEntity must carry both removals and both additions.
        var kept = new DocumentLine { DocumentLineAllocations = [new() { Quantity = 1 }, new() { Quantity = 2 }] };
        var document = new Document { DocumentLines = [new(), kept] };
        var model = new DocumentModel(document);
        model.DocumentLines.RemoveAt(0);
        model.DocumentLines.Add(new DocumentLineModel());
        var allocations = model.DocumentLines[0].DocumentLineAllocations;
        allocations.RemoveAt(0);
        allocations.Add(new() { Quantity = 3 });
        // The allocation dialog edits the entity it is given; the model must see it.
        var pallet = new HandlingUnit { Id = Guid.NewGuid() };
        allocations[0].GetEntity().DestinationHandlingUnit = pallet;

        var entity = model.GetEntity();

        // The same entity object comes back, not a copy. The removed line is gone, the kept line
        // is first, and its allocations are now 2 and 3.
        Assert.Same(document, entity);
        Assert.Equal(2, entity.DocumentLines.Count);
        Assert.Same(kept, entity.DocumentLines[0]);
        Assert.Equal([2m, 3m], entity.DocumentLines[0].DocumentLineAllocations.Select(a => a.Quantity));
        // The pallet set on the allocation entity shows up in the model's foreign key.
        Assert.Equal(pallet.Id, allocations[0].DestinationHandlingUnitId);
    }

    [Fact]
    public void CustomerChangeIsAnnouncedAndDeliveryAddressIsTheCustomers()
    {
        var address = new CustomerAddress { Id = Guid.NewGuid() };
        var customer = new Customer { Id = Guid.NewGuid(), CustomerAddresses = [new() { Id = Guid.NewGuid() }, address] };
        var model = new DocumentModel(new Document { Customer = customer, DeliveryCustomerAddressId = address.Id });
        // The delivery address resolves to the customer's own address object with the stored id,
        // here the second one.
        Assert.Same(model.Customer!.CustomerAddresses![1], model.DeliveryCustomerAddress);

        var changed = new List<string?>();
        model.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        model.Customer = null;

        // Clearing the customer raises exactly one notification, for Customer, and clears the
        // entity's foreign key.
        Assert.Equal([nameof(DocumentModel.Customer)], changed);
        Assert.Null(model.GetEntity().CustomerId);
    }
}
