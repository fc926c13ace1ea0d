export MONO_IOMAP = all
export LD_LIBRARY_PATH := $(CURDIR)/stubs/coredll:$(LD_LIBRARY_PATH)

build:
	gcc -shared -fPIC -o stubs/coredll/libcoredll.so stubs/coredll/coredll.c
	dotnet build tests

test: build
	dotnet test tests --no-build

run: build
	mono src/AlcStarter/bin/Debug/net48/AlcStarter.exe

.PHONY: build test run
